/// <summary>
/// Three run modes, Prod, Dev and Local; Prod is the default value.
/// </summary>
public enum LomRunMode
{
	Prod,
	Dev,
	Local
}
