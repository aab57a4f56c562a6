/// <summary>
/// Two grid change actions, Add and Remove; Add is the default.
/// </summary>
public enum GridChangeAction
{
	Add,
	Remove
}
