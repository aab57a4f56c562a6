/*
 * Fetches a stored party snapshot, identified by user id, reference id and snapshot type, and
 * parses it into PartyInfo with the same helper as live parties.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;

public class PartySnapDao
{

	public static WebTransaction getPartySnap(SnapType snapType, int refId, 
	                                          int userId, Action<PartyInfo> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/partysnap/get";
		rq.AddParamKey ("userId");
		rq.AddParamKey ("refId");
		rq.AddParamKey ("snapType");
		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		rqParams.Add ("userId", userId);
		rqParams.Add ("refId", refId);
		// The snapshot type is sent as its enum name string, not as its numeric value.
		rqParams.Add ("snapType", snapType.ToString());
		return new WebTransaction{
			webRQ=rq,
			rqParams=rqParams,
			callback = delegate(WebRS webRs)
			{
				if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					PartyInfo partyInfo = PartyUtils.PartyInfoFromJson(webRs.Text);
					callback(partyInfo);
				}
			}
		};
	}
	
}
