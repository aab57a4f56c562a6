/*
 * Builds web transactions for buying a card product or a package product. Each method sends the
 * product id under a parameter key registered on the request, and passes the parsed response to
 * the caller's callback.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

public class ShopDao
{
    public static WebTransaction buyCardProduct(int cardProductId, Action<LomResponse<Card>> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/shop/buyCardProduct";
        webRQ.AddParamKey("cardProductId");

        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        // This key must match the name registered with AddParamKey above.
        rqParams.Add("cardProductId", cardProductId);

        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = delegate (WebRS webRs)
            {
                // On any status other than success, the caller's callback is never invoked.
                if (webRs.StatusCode.Equals(WebRS.STATUS_SUCCESS))
                {
                    LomResponse<Card> lomResponse = JsonConvert.DeserializeObject<LomResponse<Card>>(webRs.Text);
                    callback(lomResponse);
                }
            }
        };
    }

    public static WebTransaction buyPackageProduct(int packageProductId, Action<LomResponse<PackageProduct>> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/shop/buyPackageProduct";
        webRQ.AddParamKey("packageProductId");

        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("packageProductId", packageProductId);

        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = delegate (WebRS webRs)
            {
                // Same flow as the card purchase, but the body is parsed as a package product
                // response.
                if (webRs.StatusCode.Equals(WebRS.STATUS_SUCCESS))
                {
                    LomResponse<PackageProduct> lomResponse = JsonConvert.DeserializeObject<LomResponse<PackageProduct>>(webRs.Text);
                    callback(lomResponse);
                }
            }
        };
    }
}
