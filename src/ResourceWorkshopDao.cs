/*
 * Buys the resource workshop item with the given id. The full building response reaches the caller
 * only when the HTTP request succeeds.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class ResourceWorkshopDao
{
	public static WebTransaction buy(int id, Action<LomResponse<Building>> callback)
	{
		WebRQ rq = new WebRQ();
		rq.Url = "/resource-workshop/buy";
		rq.AddParamKey("id");
		Dictionary<string, object> rqParams = new Dictionary<string, object>();
		rqParams.Add("id", id);
		
		return new WebTransaction
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs)
			{
				if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					LomResponse<Building> response = JsonConvert.DeserializeObject<LomResponse<Building>>(webRs.Text);
					callback(response);
				}
			}
		};
	}
}
