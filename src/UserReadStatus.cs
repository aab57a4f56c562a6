/// <summary>
/// Read state: Unread is zero and the default, Read is one.
/// </summary>
public enum UserReadStatus
{
	Unread,
	Read
}
