/*
 * Wraps three bag calls as WebTransactions: listing cards, and depositing or receiving one card by
 * id, each parsing its reply into Card data for the caller's callback.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
public class BagDao
{
	public static WebTransaction list(Action<List<Card>> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/bag/list";

		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		return new WebTransaction ()
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs) {
				// Only the payload reaches the caller, so status is dropped and a missing data
				// field arrives as null; the body is parsed even when StatusCode is not success.
				var result = JsonConvert.DeserializeObject<LomResponse<List<Card>>>(webRs.Text);				
				callback.Invoke(result.data);
			}
		};
	}

	public static WebTransaction deposit(int id, Action<LomResponse<Card>> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/bag/deposit";
		rq.AddParamKey ("id");

		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		rqParams.Add("id", id);
		return new WebTransaction ()
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs) {
				if(webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					var result = JsonConvert.DeserializeObject<LomResponse<Card>>(webRs.Text);
					
					callback.Invoke(result);
				}
			}
		};
	}

	public static WebTransaction receive(int cardId, Action<LomResponse<Card>> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/bag/receive";
		// The card id goes out under the key id, as in deposit.
		rq.AddParamKey ("id");
		
		Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
		rqParams.Add("id", cardId);

		return new WebTransaction ()
		{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs) {
				if(webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					var result = JsonConvert.DeserializeObject<LomResponse<Card>>(webRs.Text);
					
					callback.Invoke(result);
				}
			}
		};
	}
}
