/*
 * Builds the start and stop garrison transactions for a guild building type, sending the enum
 * member's name as the type parameter and handing the parsed reply envelope to the caller.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
[CLSCompliant(false)]
public class GarrisonDao
{
	public GarrisonDao ()
	{
	}
	
	public static WebTransaction startGarrison(GuildBuildingType guildBuildingType, Action<LomResponse<Building>> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/garrison/start";
		rq.AddParamKey ("type");
		
		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		// ToString sends the enum member's name, not its number.
		rqParams.Add ("type", guildBuildingType.ToString());
		return new WebTransaction ()
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs) {
				if(webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					var result = JsonConvert.DeserializeObject<LomResponse<Building>>(webRs.Text);
					
					callback.Invoke(result);
				}
			}
		};
	}

	public static WebTransaction stopGarrison(GuildBuildingType guildBuildingType, Action<LomResponse<List<GarrisonItem>>> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/garrison/stop";
		rq.AddParamKey ("type");
		
		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		rqParams.Add ("type", guildBuildingType.ToString());
		return new WebTransaction ()
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs) {
				// Unlike start, the body is parsed without a StatusCode check, so a failed request
				// still reaches the caller, or throws if the text is not valid JSON.
				var result = JsonConvert.DeserializeObject<LomResponse<List<GarrisonItem>>>(webRs.Text);
				
				callback.Invoke(result);
			}
		};
	}
}
