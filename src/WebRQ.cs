using System;
using System.Collections.Generic;

/// <summary>
/// One server call: its url (relative to LomWebHandler.lomEnv.game unless UseAbsoluteUrl), its
/// method, the rqParams keys sent as the query string, and the key its body is kept under when
/// the call runs on scene entry (LomSceneManager.popWebResults).
/// </summary>
public class WebRQ
{
	/// <summary>
	/// The result key of a request that names none, and the rqParams key of a POST body.
	/// </summary>
	public static readonly String DEFAULT_KEY = "data";

	/// <summary>
	/// The methods under the name DAOs use; the values are WebMethod's.
	/// </summary>
	public static class HttpMethod
	{
		public const WebMethod Post = WebMethod.POST;
	}

	public String Url { get; set; }

	public String Key { get; set; } = DEFAULT_KEY;

	public WebMethod Method { get; set; } = WebMethod.GET;

	public bool UseAbsoluteUrl { get; set; }

	/// <summary>
	/// In the order added, which is the order of the query string.
	/// </summary>
	public List<String> ParamKeys { get; } = new List<String>();

	public void AddParamKey(String paramKey)
	{
		ParamKeys.Add(paramKey);
	}
}
