/// <summary>
/// Common reply statuses, compared with LomResponse.status as ints.
/// </summary>
public enum ReturnStatus
{
	SUCCESS,
	ALREADY_EXISTS
}
