using System;

/// <summary>
/// A finished request: the body and a status (the HTTP code, or -1 for a timeout and -2 for a
/// body that is not JSON, see LomWebHandler.GetText).
/// </summary>
public class WebRS
{
	public const int STATUS_SUCCESS = 200;
	public const int STATUS_SESSION_EXPIRED = 401;

	public String Text { get; set; }

	public int StatusCode { get; set; }
}
