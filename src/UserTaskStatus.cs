/// <summary>
/// Four user task states, Ready, Started, Finished and End; Ready is the default.
/// </summary>
public enum UserTaskStatus
{
	Ready,
	Started,
	Finished,
	End
}
