using System;
using System.Collections.Generic;

/// <summary>
/// A request with the values for its ParamKeys (and POST body) and what to do with the answer.
/// </summary>
public class WebTransaction
{
	public WebRQ webRQ;
	public Dictionary<String, object> rqParams;
	public WebResultCallback callback;
}
