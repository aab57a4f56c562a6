/// <summary>
/// Three ally invitation states: Requested (the default), Confirmed and Rejected.
/// </summary>
public enum AllyInvitationStatus
{
	Requested,
	Confirmed,
	Rejected
}
