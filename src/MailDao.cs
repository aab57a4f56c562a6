/*
 * Builds WebTransactions for the mail endpoints. They delete mail by type or by id list, fetch one
 * mail, act on a mail by id through the receive-bid, pay-bid-fine and receive-reward endpoints,
 * and count unread mail. Each method follows the same pattern as GuildDao: a WebRQ URL, parameters
 * under keys named with AddParamKey (or a JSON body under DEFAULT_KEY for the bulk delete), and a
 * callback that parses WebRS.Text. Only getUnreadSize checks STATUS_SUCCESS, and the other methods
 * parse and report every response.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using System.Collections.Generic;

[CLSCompliant(false)]
public class MailDao
{
    public MailDao()
    {
    }

    public static WebTransaction delAllByType(MailJson.MailType type, Action<int> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/mail/del-all-by-type";
        webRQ.AddParamKey("type");
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        // The MailJson.MailType value goes into rqParams as the enum itself.
        rqParams.Add("type", type);
        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = (webRs) =>
            {
                // Only the status is passed on, whatever the request outcome.
                LomResponse<int> lomResp = JsonConvert.DeserializeObject<LomResponse<int>>(webRs.Text);
                callback(lomResp.status);
            }
        };
    }

    public static WebTransaction delUserMails(List<int> mailIds, Action<int> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Method = WebRQ.HttpMethod.Post;
        webRQ.Url = "/mail/del-user-mails";
        // The id list is serialized as a JSON array, such as [4,9], and sent as the POST body
        // under DEFAULT_KEY. An empty list yields [].
        string text = JsonConvert.SerializeObject(mailIds);
        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        rqParams.Add(WebRQ.DEFAULT_KEY, text);
        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = (webRs) =>
            {
                LomResponse<int> lomResp = JsonConvert.DeserializeObject<LomResponse<int>>(webRs.Text);
                callback(lomResp.status);
            }
        };
    }

    public static WebTransaction get(int id, Action<MailJson> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/mail/get";
        webRQ.AddParamKey("id");
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", id);
        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = (webRs) =>
            {
                // The body is parsed as a bare MailJson with no status check, so callback gets
                // whatever deserialization produces.
                MailJson mailJson = JsonConvert.DeserializeObject<MailJson>(webRs.Text);
                callback(mailJson);
            }
        };
    }

    public static WebTransaction receiveBid(int mailId, Action<int> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/mail/receive-bid";
        // The mail id travels under the key "id", not "mailId" as in GuildDao's join and invite
        // methods.
        webRQ.AddParamKey("id");
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", mailId);
        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = (webRs) =>
            {
                LomResponse<object> lomResp = JsonConvert.DeserializeObject<LomResponse<object>>(webRs.Text);
                callback(lomResp.status);
            }
        };
    }

    /// <summary>
    /// Pays the bid fine for the mail with the given id and reports the status for every response.
    /// </summary>
    public static WebTransaction payBidFine(int mailId, Action<int> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/mail/pay-bid-fine";
        webRQ.AddParamKey("id");
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", mailId);
        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = (webRs) =>
            {
                LomResponse<object> lomResp = JsonConvert.DeserializeObject<LomResponse<object>>(webRs.Text);
                callback(lomResp.status);
            }
        };
    }

    /// <summary>
    /// Claims an arena reward through the receive-reward endpoint, with the mail id sent as "id".
    /// </summary>
    public static WebTransaction receiveArenaReward(int mailId, Action<int> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/mail/receive-reward";
        webRQ.AddParamKey("id");
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", mailId);
        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = (webRs) =>
            {
                LomResponse<object> lomResp = JsonConvert.DeserializeObject<LomResponse<object>>(webRs.Text);
                callback(lomResp.status);
            }
        };
    }

    public static WebTransaction getUnreadSize(Action<MailUnreadCounts> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/mail/unread-size";
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = (webRs) =>
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    // The counts are parsed as a bare MailUnreadCounts and delivered only on
                    // success.
                    MailUnreadCounts counts = JsonConvert.DeserializeObject<MailUnreadCounts>(webRs.Text);
                    callback(counts);
                }
            }
        };
    }
}
