/*
 * Loads the server list from a fixed absolute address and keeps a copy in local config under one
 * key. The response status serves as an ordering number: a fetched list is cached only when its
 * status is higher than the cached one. If the fetch fails, the cached list is used, provided one
 * with a non-zero status exists.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class ServerDao
{
	private static string SERVER_LIST_CONFIG_KEY = "serverListConfig";

	public static WebTransaction list(Action<List<LomServer>> callback)
	{
		LomResponse<List<LomServer>> cacheServerData; 
		// The cache is read when the transaction is built, not when the response arrives.
		String serverJson = LomConfigFactory.Instance.getValue(SERVER_LIST_CONFIG_KEY);
		if (string.IsNullOrEmpty(serverJson))
		{
			// With no cache, a placeholder with status 0 stands in. Any fetched status above 0
			// then gets cached, and a failed fetch gives no callback.
			cacheServerData = new LomResponse<List<LomServer>>();
			cacheServerData.status = 0;
		}
		else
		{
			cacheServerData = JsonConvert.DeserializeObject<LomResponse<List<LomServer>>>(serverJson);
		}
		WebRQ rq = new WebRQ();
		rq.Url = "https://static.gamehost.example/server-evo.txt";
		// Marks the URL as absolute, so it is used as given and not taken as a path.
		rq.UseAbsoluteUrl = true;
		Dictionary<string, object> rqParams = new Dictionary<string, object>();

		return new WebTransaction
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs)
			{
				if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					LomResponse<List<LomServer>> response = JsonConvert.DeserializeObject<LomResponse<List<LomServer>>>(webRs.Text);

					// For example, with cached status 3, a fetched status 5 overwrites the cache,
					// while a fetched 3 does not. The fetched list is passed to the caller either
					// way.
					if (response.status > cacheServerData.status)
					{
						LomConfigFactory.Instance.setValue(SERVER_LIST_CONFIG_KEY, JsonConvert.SerializeObject(response));
					}
					callback(response.data);
				}
				else if (cacheServerData.status != 0)
				{
					callback(cacheServerData.data);
				}
			}
		};
	}
}
