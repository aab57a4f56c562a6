/// <summary>
/// Void delegate invoked with a single WebRS argument.
/// </summary>
public delegate void WebResultCallback(WebRS webRs);
