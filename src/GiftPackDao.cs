/*
 * Redeems a gift-pack card. deliver sends the card string as the "card" parameter and, on a
 * success status, passes the parsed LomResponse to the callback; on any other status the callback
 * is not called.
 */
using Newtonsoft.Json;
using Proyecto26;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GiftPackDao
{
    public static WebTransaction deliver(string cardNum, Action<LomResponse<object>> callback)
    {
        WebRQ webRq = new WebRQ();
        webRq.Url = "/gift-pack-card/deliver";
        webRq.AddParamKey("card");

        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("card", cardNum);

        WebTransaction webTransaction = new WebTransaction()
        {
            webRQ = webRq,
            rqParams = rqParams,
            callback = (WebRS webRs) =>
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    LomResponse<object> response = JsonConvert.DeserializeObject<LomResponse<object>>(webRs.Text);
                    callback(response);
                }
            }
        };

        return webTransaction;
    }
}
