/*
 * Builds red envelope requests: grabbing an envelope by id, and listing who received what from it.
 * Both pass the full wrapped response to the caller, and neither calls back when the HTTP request
 * fails.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class RedEnvelopeDao
{
    /// <summary>
    /// Grabs the envelope with the given id. The caller reads the status to tell a successful grab
    /// from a refusal.
    /// </summary>
    public static WebTransaction grab(int id, Action<LomResponse<RedEnvelope>> callback)
    {
        WebRQ rq = new WebRQ();
        rq.Url = "/redEnvelope/grab";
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
                    LomResponse<RedEnvelope> response = JsonConvert.DeserializeObject<LomResponse<RedEnvelope>>(webRs.Text);
                    callback(response);
                }
            }
        };
    }

    /// <summary>
    /// Fetches the detail list of an envelope as a wrapped list, letting the caller check the
    /// status before using the data.
    /// </summary>
    public static WebTransaction checkRedEnvelopeDetails(int id, Action<LomResponse<List<RedEnvelopeDetail>>> callback)
    {
        WebRQ rq = new WebRQ();
        rq.Url = "/redEnvelope/check-details";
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
                    LomResponse<List<RedEnvelopeDetail>> response = JsonConvert.DeserializeObject<LomResponse<List<RedEnvelopeDetail>>>(webRs.Text);
                    callback(response);
                }
            }
        };
    }

   

}
