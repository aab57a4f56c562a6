/// <summary>
/// Two war sides, Attacker and Defender; Attacker is the zero default.
/// </summary>
public enum WarSide
{
	Attacker,
	Defender
}
