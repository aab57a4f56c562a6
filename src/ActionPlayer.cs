/// <summary>
/// Two-valued enum separating You, the zero default, from Opponent.
/// </summary>
public enum ActionPlayer
{
	You,
	Opponent
}
