/*
 * Builds the transaction for occupying a building area; the reply is parsed into a BuildingArea
 * envelope and handed to the caller whole, without a StatusCode check.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
[CLSCompliant(false)]
public class BuildingAreaDao
{	
	public static WebTransaction occupy(Action<LomResponse<BuildingArea>> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/building-area/occupy";
		rq.AddParamKey ("type");
		
		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		return new WebTransaction ()
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs) {
				var result = JsonConvert.DeserializeObject<LomResponse<BuildingArea>>(webRs.Text);
				
				callback.Invoke(result);
			}
		};
	}
}
