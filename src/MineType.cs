/// <summary>
/// Five mine kinds; Wood is zero and PersonalDiamond is four.
/// </summary>
public enum MineType
{
	Wood,
	Mineral,
	Crystal,
	Diamond,
	PersonalDiamond
}
