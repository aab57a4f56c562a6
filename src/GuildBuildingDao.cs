/*
 * Builds WebTransactions for guild-building actions with the same WebRQ, rqParams and callback
 * pattern as the other data classes. Building types are sent as the enum's name through ToString.
 * startQuest, build and upgrade parse the reply whatever the HTTP status. getBuildingByType parses
 * only on success and hands over just the data field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Proyecto26;

[CLSCompliantAttribute(false)]
public class GuildBuildingDao
{
    /// <summary>
    /// The callback takes no arguments and runs only when the reply's status is 0, so a failed
    /// start gives the caller no signal.
    /// </summary>
    public static WebTransaction startQuest(Action callback)
    {
        WebRQ webRq = new WebRQ();
        webRq.Url = "/guild-building/start-quest";

        Dictionary<string, object> rqParams = new Dictionary<string, object>();

        WebTransaction webTransaction = new WebTransaction()
        {
            webRQ = webRq,
            rqParams = rqParams,
            callback = (WebRS webRs) =>
            {
                LomResponse<int> response = JsonConvert.DeserializeObject<LomResponse<int>>(webRs.Text);
                if(response.status == 0)
                {
                    callback();
                }

            }
        };

        return webTransaction;
    }

    /// <summary>
    /// The full LomResponse is passed on, so the caller sees the status along with the building.
    /// </summary>
    public static WebTransaction build(GuildBuildingType guildBuildingType, Action<LomResponse<Building>> callback)
    {
        WebRQ webRq = new WebRQ();
        webRq.Url = "/guild-building/build";
        webRq.AddParamKey("type");

        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("type", guildBuildingType.ToString());

        WebTransaction webTransaction = new WebTransaction()
        {
            webRQ = webRq,
            rqParams = rqParams,
            callback = (WebRS webRs) =>
            {
                LomResponse<Building> response = JsonConvert.DeserializeObject<LomResponse<Building>>(webRs.Text);
                callback(response);
            }
        };

        return webTransaction;
    }

    /// <summary>
    /// The callback receives only response.data; the response status is not passed on.
    /// </summary>
    public static WebTransaction getBuildingByType(GuildBuildingType guildBuildingType, Action<Building> callback)
    {
        WebRQ webRq = new WebRQ();
        webRq.Url = "/guild-building/get-by-type";
        webRq.AddParamKey("type");

        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("type", guildBuildingType.ToString());

        WebTransaction webTransaction = new WebTransaction()
        {
            webRQ = webRq,
            rqParams = rqParams,
            callback = (WebRS webRs) =>
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    LomResponse<Building> response = JsonConvert.DeserializeObject<LomResponse<Building>>(webRs.Text);
                    callback(response.data);
                }
            }
        };

        return webTransaction;
    }

    /// <summary>
    /// Mirrors build against the upgrade endpoint, with the same full-response callback.
    /// </summary>
    public static WebTransaction upgrade(GuildBuildingType guildBuildingType, Action<LomResponse<Building>> callback)
    {
        WebRQ webRq = new WebRQ();
        webRq.Url = "/guild-building/upgrade";
        webRq.AddParamKey("type");

        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("type", guildBuildingType.ToString());

        WebTransaction webTransaction = new WebTransaction()
        {
            webRQ = webRq,
            rqParams = rqParams,
            callback = (WebRS webRs) =>
            {
                LomResponse<Building> response = JsonConvert.DeserializeObject<LomResponse<Building>>(webRs.Text);
                callback(response);
            }
        };

        return webTransaction;
    }
}
