/*
 * Builds web transactions for the alchemy workshop without sending them. Each method fills a WebRQ
 * with a URL and its parameter keys, and pairs it with a matching parameter dictionary. It also
 * attaches a handler that deserializes the JSON body into a LomResponse and passes it to the
 * caller's callback. The caller must hand the returned transaction on to be executed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;

/**
 * 点金工坊的web请求
 */
public class AlchemyWorkshopDao
{

	/**
     * 获取当前用户的点金工坊库存
     * */ 
	public static WebTransaction getUserAlchemyStock(Action<LomResponse<UserGarrisonAlchemyInfo>> callback)
	{
	    WebRQ rq = new WebRQ();
		rq.Url = "/alchemy-workshop/get-stock";

		// The stock query sends no parameters, so the dictionary stays empty.
		Dictionary<string,object> rqParams = new Dictionary<string, object>();

		WebTransaction transaction = new WebTransaction();
		transaction.webRQ = rq;
		transaction.rqParams = rqParams;
		transaction.callback = delegate (WebRS webRs) 
		{
			// The caller's callback runs only on the success status; for any other status this
			// handler does nothing.
			if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
			{
				LomResponse<UserGarrisonAlchemyInfo> response = JsonConvert.DeserializeObject<LomResponse<UserGarrisonAlchemyInfo>>(webRs.Text);
				callback(response);
			}
		};
		return transaction;
	}
		
	/**
     * 兑换点金工坊物品
     * */ 
	public static WebTransaction exchange(TileItem product, Action<LomResponse<UserGarrisonAlchemyInfo>> callback)
	{
	    WebRQ rq = new WebRQ();
		rq.Url = "/alchemy-workshop/exchange";
		// The key registered on the request must match the dictionary key added below, or the
		// product value is not paired with it.
		rq.AddParamKey("product");

		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		rqParams.Add("product", product);

		WebTransaction transaction = new WebTransaction();
		transaction.webRQ = rq;
		transaction.rqParams = rqParams;
		transaction.callback = delegate (WebRS webRs) 
		{
			if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
			{
				LomResponse<UserGarrisonAlchemyInfo> response = JsonConvert.DeserializeObject<LomResponse<UserGarrisonAlchemyInfo>>(webRs.Text);
				callback(response);
			}
		};
		return transaction;
	}
}
