/// <summary>
/// Three war states, Preparing, Started and Stopped; Preparing is the default.
/// </summary>
public enum WarStatus
{
	Preparing,
	Started,
	Stopped
}
