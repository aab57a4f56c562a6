/*
 * Builds WebTransactions for the marketplace: reading the market, exchanging an amount of one
 * TileItem for another, and saving the tax rate. Each callback runs only on STATUS_SUCCESS and is
 * called without a null check, so callers must pass one.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json.Linq;

[CLSCompliant(false)]
public class MarketplaceDao
{
    public MarketplaceDao()
    {
    }

    public static WebTransaction getMarketplace(Action<Building> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/marketplace/get-market";
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = (webRs) =>
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    LomResponse<Marketplace> marketplaceRes = JsonConvert.DeserializeObject<LomResponse<Marketplace>>(webRs.Text);
                    // The parsed Marketplace is passed to an Action<Building>, which compiles only
                    // because Marketplace converts implicitly to Building. A null data value is
                    // passed through unchanged.
                    callback(marketplaceRes.data);
                }
            }
        };
    }

    public static WebTransaction exchange(TileItem from, TileItem to, int amount, Action<LomResponse<int>> callback)
    {
        WebRQ webRQ = new WebRQ();

        webRQ.Url = "/marketplace/exchange";
        webRQ.AddParamKey("from");
        webRQ.AddParamKey("to");
        webRQ.AddParamKey("amount");
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        // Both TileItem values are sent as their ToString() text, and amount is sent as an int.
        rqParams.Add("from", from.ToString());
        rqParams.Add("to", to.ToString());
        rqParams.Add("amount", amount);
        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = (webRs) =>
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    LomResponse<int> resp = JsonConvert.DeserializeObject<LomResponse<int>>(webRs.Text);
                    callback(resp);
                }
            }
        };
    }

    /// <summary>
    /// Saves the tax rate. The rate travels under the key "amount", and the full response is
    /// returned on success.
    /// </summary>
    public static WebTransaction saveTaxRate(int amount, Action<LomResponse<int>> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/marketplace/save-rate";
        webRQ.AddParamKey("amount");
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("amount", amount);
        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = (webRs) =>
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    LomResponse<int> resp = JsonConvert.DeserializeObject<LomResponse<int>>(webRs.Text);
                    callback(resp);
                }
            }
        };
    }
}
