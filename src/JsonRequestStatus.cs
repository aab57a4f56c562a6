/// <summary>
/// Values of LomResponse.status.
/// </summary>
public class JsonRequestStatus
{
	public const int SUCCESS = 0;
}
