/// <summary>
/// HTTP method of a WebRQ; a new request is GET. DAOs spell POST as WebRQ.HttpMethod.Post.
/// </summary>
public enum WebMethod
{
	GET,
	POST
}
