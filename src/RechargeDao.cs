/*
 * Builds recharge requests: submitting an Apple receipt, and getting the prepay signatures for UC
 * and Huawei. The receipt call credits the returned diamond count to the session and reports
 * success as a bool. The signature calls pass back the signed string only when the status is 0.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class RechargeDao
{
	public static WebTransaction issue(string receipt, Action<bool> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Method = WebRQ.HttpMethod.Post;
		rq.Url = "/recharge/apple-receipt";
		
		// The receipt string is parsed when the transaction is built, so malformed JSON throws
		// here, before any request exists. Only its Payload is posted, under WebRQ.DEFAULT_KEY.
		AppleReceipt receiptObj = JsonConvert.DeserializeObject<AppleReceipt>(receipt);

		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		rqParams.Add (WebRQ.DEFAULT_KEY, receiptObj.Payload);

		return new WebTransaction{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs)
			{
				if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					LomResponse<int> response = JsonConvert.DeserializeObject<LomResponse<int>>(webRs.Text);
					if (0 == response.status)
					{
						GameUserSession session = GameUserSession.Instance;
						// The returned data is added to the cached diamond balance. For example,
						// 100 diamonds plus a returned 60 gives 160.
						session.userProperties.diamond += response.data;
						callback(true);
					}
					else
					{
						callback(false);
					}
				}
				else
				{
					callback(false);
				}
			}
		};
	}

	/// <summary>
	/// Requests a UC prepay signature for the item index. Failures of either kind give no callback.
	/// </summary>
	public static WebTransaction ucPrepaySign(int itemIndex, Action<string> callback)
	{

		WebRQ rq = new WebRQ ();
		rq.Url = "/recharge-uc/prepay-sign";
		
		rq.AddParamKey ("itemIndex");
		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		rqParams.Add("itemIndex", itemIndex);
		
		return new WebTransaction{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs)
			{
				if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					LomResponse<String> response = JsonConvert.DeserializeObject<LomResponse<String>>(webRs.Text);
					if(0 == response.status)
					{
						callback(response.data);
					}
				}
			}
		};
	}

	/// <summary>
	/// Requests a Huawei prepay signature for the item index and the given timestamp, both sent as
	/// parameters.
	/// </summary>
	public static WebTransaction huaweiPrepaySign(int itemIndex, long timestamp, Action<string> callback)
	{
		
		WebRQ rq = new WebRQ ();
		rq.Url = "/recharge-huawei/prepay-sign";
		
		rq.AddParamKey ("itemIndex");
		rq.AddParamKey ("timestamp");
		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		rqParams.Add("itemIndex", itemIndex);
		rqParams.Add("timestamp", timestamp);
		
		return new WebTransaction{
			webRQ = rq,
			rqParams = rqParams,
			callback = delegate(WebRS webRs)
			{
				if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					LomResponse<String> response = JsonConvert.DeserializeObject<LomResponse<String>>(webRs.Text);
					if(0 == response.status)
					{
						callback(response.data);
					}
				}
			}
		};
	}

}
