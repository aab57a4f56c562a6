/*
 * Builds WebTransaction objects for guild, arena, bid and voting requests; no method here sends
 * anything. Each one packs a WebRQ with a relative URL, an rqParams dictionary and a callback that
 * turns the WebRS into a typed result. Parameters are either named with AddParamKey and put under
 * the same key in rqParams, or, for the two POST requests, serialized as a JSON string dictionary
 * under WebRQ.DEFAULT_KEY. Only userGuildWebTransaction writes shared state, on
 * GameUserSession.Instance. Most callbacks fire only on STATUS_SUCCESS, while getBids, applyGuild
 * and the four join/invite handlers parse and report every response.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json.Linq;


public class GuildDao
{
    static WebResultCallback webResultCallback;

    /// <returns>The user guild web transaction.</returns>
    public static WebTransaction userGuildWebTransaction(Action<Guild> callback)
    {
        // Fetches the caller's guild with no parameters. On success the parsed guild, which may be
        // null, replaces the session's guild and isGuildAdmin is recomputed. On any other status
        // the session is left as it was and callback receives null, so a null argument means
        // either no guild or a failed request.
        WebTransaction webTransaction = new WebTransaction();
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/guild/get-user-guild";
        webTransaction.webRQ = webRQ;
        webTransaction.rqParams = new Dictionary<string, object>();
        webTransaction.callback = (WebRS webRs) => {
            if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
            {
                LomResponse<Guild> lomRes = JsonConvert.DeserializeObject<LomResponse<Guild>>(webRs.Text);
                GameUserSession sessionInstance = GameUserSession.Instance;
                Guild userGuild = lomRes.data;
                sessionInstance.guild = userGuild;
                // The null check runs first, so a user without a guild never reaches the president
                // lookup. Example: president id 42 and session user 42 give true, and session user
                // 17 gives false.
                if (userGuild != null && userGuild.president.id == sessionInstance.sessionUser.id)
                {
                    sessionInstance.isGuildAdmin = true;
                }
                else
                {
                    sessionInstance.isGuildAdmin = false;
                }
                // Here callback may be null, unlike in the other methods of this class, which call
                // it without a check.
                if (callback != null) callback(userGuild);
            }
            else
            {
                if (callback != null) callback(null);
            }
        };
        return webTransaction;
    }

    /// <summary>
    /// Sends the president's edits as a POST. All fields travel as strings inside one JSON object
    /// under DEFAULT_KEY, and the empty callback ignores the response.
    /// </summary>
    public static WebTransaction editGuildWebTransaction(Guild guild)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Method = WebRQ.HttpMethod.Post;
        webRQ.Url = "/guild/president-edit";
        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        Dictionary<string, string> param = new Dictionary<string, string>();
        // Numbers become strings by concatenation with "", because the parameter dictionary holds
        // only strings. For example, id 7 becomes "7".
        param.Add("id", guild.id + "");
        // qq is added unescaped and unchecked, and a null value serializes as JSON null.
        param.Add("qq", guild.qq);
        string notice = guild.notice;
        // A null or empty notice is left out of the JSON entirely. A present one is URL-escaped as
        // UTF-8 first, so non-ASCII text travels as percent-encoded bytes inside the JSON string.
        if (!String.IsNullOrEmpty(notice))
        {
            param.Add("notice", WWW.EscapeURL(notice, System.Text.Encoding.UTF8));
        }
        param.Add("status", guild.status + "");
        // The dictionary becomes a single JSON object such as {"id":"7","status":"1"} plus the qq
        // and optional notice entries.
        string text = JsonConvert.SerializeObject(param);
        rqParams.Add(WebRQ.DEFAULT_KEY, text);
        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = (webRs) =>
            {
            }
        };
    }

    /// <summary>
    /// Adds the user with the given id to the guild arena. callback receives the whole LomResponse
    /// only on success, so nothing is reported otherwise and callback must be non-null.
    /// </summary>
    public static WebTransaction addArenaUser(int id, Action<LomResponse<GuildArenaUser>> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/guild/add-arena-user";
        webRQ.AddParamKey("id");
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", id);
        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = (webRs) =>
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    LomResponse<GuildArenaUser> resp = JsonConvert.DeserializeObject<LomResponse<GuildArenaUser>>(webRs.Text);
                    callback(resp);
                }
            }
        };
    }

    /// <summary>
    /// Mirrors addArenaUser against the remove endpoint, with the same success-only, non-null
    /// callback rule.
    /// </summary>
    public static WebTransaction removeArenaUser(int id, Action<LomResponse<GuildArenaUser>> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/guild/remove-arena-user";
        webRQ.AddParamKey("id");
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", id);
        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = (webRs) =>
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    LomResponse<GuildArenaUser> resp = JsonConvert.DeserializeObject<LomResponse<GuildArenaUser>>(webRs.Text);
                    callback(resp);
                }
            }
        };
    }

    /// <summary>
    /// Leaves the current user's guild. Both outcomes reach the same int callback: on success it
    /// gets the server's LomResponse status, and otherwise it gets the raw WebRS status code, so
    /// the two kinds of number share one channel.
    /// </summary>
    public static WebTransaction quitGuild(Action<int> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/guild/quit";
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = (webRs) =>
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    LomResponse<User> resp = JsonConvert.DeserializeObject<LomResponse<User>>(webRs.Text);
                    callback(resp.status);
                }
                else
                {
                    callback(webRs.StatusCode);
                }
            }
        };
    }

    /// <summary>
    /// This overload targets another member by id through quit-member and hands back the parsed
    /// LomResponse&lt;User&gt; only on success.
    /// </summary>
    public static WebTransaction quitGuild(int id, Action<LomResponse<User>> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/guild/quit-member";
        webRQ.AddParamKey("id");
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", id);
        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = (webRs) =>
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    LomResponse<User> resp = JsonConvert.DeserializeObject<LomResponse<User>>(webRs.Text);
                    callback(resp);
                }
            }
        };
    }

    public static WebTransaction getGuildStoreroom(Action<GuildStoreroom> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/guild/get-storeroom";
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = (webRs) =>
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    // The storeroom body is parsed directly as GuildStoreroom, not wrapped in
                    // LomResponse like the other replies.
                    GuildStoreroom resp = JsonConvert.DeserializeObject<GuildStoreroom>(webRs.Text);
                    callback(resp);
                }
            }
        };
    }

    public static WebTransaction listUserJoinRequestedRecords(Action<HashSet<int>> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/guild/user-join-requested-records";
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = (webRs) =>
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    LomResponse<List<GuildMemberApplication>> resp = JsonConvert.DeserializeObject<LomResponse<List<GuildMemberApplication>>>(webRs.Text);
                    List<GuildMemberApplication> list = resp.data;
                    // Reduces the user's pending join applications to the ids of the guilds
                    // applied to, so callers can test a guild with Contains. Several applications
                    // to one guild collapse, for example guild ids 3, 5, 3 give {3, 5}.
                    HashSet<int> guildIdSet = new HashSet<int>();
                    for (int i = 0; i < list.Count; i++)
                    {
                        GuildMemberApplication item = list[i];
                        guildIdSet.Add(item.guild.id);
                    }
                    callback(guildIdSet);
                }
            }
        };
    }

    /// <summary>
    /// Joins the guild with the given id and reports the parsed LomResponse&lt;User&gt; only on
    /// success.
    /// </summary>
    public static WebTransaction joinGuild(int id, Action<LomResponse<User>> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/guild/join";
        webRQ.AddParamKey("id");
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", id);
        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = (webRs) =>
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    LomResponse<User> resp = JsonConvert.DeserializeObject<LomResponse<User>>(webRs.Text);
                    callback(resp);
                }
            }
        };
    }

    public static WebTransaction sendItemToBid(int type, Action<LomResponse<int>> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/guild/sent-item-to-bid";
        webRQ.AddParamKey("itemType");
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        // The int argument is cast to Bid.BidItemType before it is stored, so rqParams holds the
        // enum value. Any int casts, even one with no named member.
        rqParams.Add("itemType", (Bid.BidItemType)type);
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
    /// Puts the card with the given id up for bid. The id travels under "id", and the response is
    /// reported only on success.
    /// </summary>
    public static WebTransaction sendCardToBid(int id, Action<LomResponse<int>> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/guild/sent-card-to-bid";
        webRQ.AddParamKey("id");
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", id);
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

    public static WebTransaction getBids(Action<List<Bid>> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/bid/list-by-guild";
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = (webRs) =>
            {
                // There is no status check here. The body is parsed as a bare List<Bid>, not a
                // LomResponse, for every response.
                List<Bid> list = JsonConvert.DeserializeObject<List<Bid>>(webRs.Text);
                callback(list);
            }
        };
    }

    public static WebTransaction bid(Bid bid, Action<LomResponse<Bid>> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/bid/bid";
        webRQ.AddParamKey("id");
        webRQ.AddParamKey("version");
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        // Both the id and the version of the passed Bid are sent, so the request carries the
        // version this client last held.
        rqParams.Add("id", bid.id);
        rqParams.Add("version", bid.version);
        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = (webRs) =>
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    LomResponse<Bid> resp = JsonConvert.DeserializeObject<LomResponse<Bid>>(webRs.Text);
                    callback(resp);
                }
            }
        };
    }

    /// <summary>
    /// Checks the caller's bid on the bid with the given id. The int result and status arrive only
    /// on success.
    /// </summary>
    public static WebTransaction checkMyBid(int id, Action<LomResponse<int>> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/bid/check-my-bid";
        webRQ.AddParamKey("id");
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", id);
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

    public static WebTransaction userHasVoted(Action<bool> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/guild/has-voted";
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = (webRs) =>
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    LomResponse<int> resp = JsonConvert.DeserializeObject<LomResponse<int>>(webRs.Text);
                    // Only a status of exactly 1 maps to true, and every other status, including
                    // 0, gives false. A failed request produces no callback at all.
                    callback(resp.status == 1);
                }
            }
        };
    }

    /// <summary>
    /// Casts the caller's vote for the given id and reports the response only on success.
    /// </summary>
    public static WebTransaction userVote(int id, Action<LomResponse<int>> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/guild/vote";
        webRQ.AddParamKey("id");
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", id);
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
    /// Invites the user with the given id and reports the parsed LomResponse&lt;User&gt; only on
    /// success.
    /// </summary>
    public static WebTransaction inviteGuild(int id, Action<LomResponse<User>> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/guild/invite-user";
        webRQ.AddParamKey("id");
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", id);
        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = (webRs) =>
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    LomResponse<User> resp = JsonConvert.DeserializeObject<LomResponse<User>>(webRs.Text);
                    callback(resp);
                }
            }
        };
    }

    /// <summary>
    /// Uses the same POST layout as editGuildWebTransaction: a single-entry JSON string dictionary
    /// under DEFAULT_KEY.
    /// </summary>
    public static WebTransaction applyGuild(string name, Action<int> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Method = WebRQ.HttpMethod.Post;
        webRQ.Url = "/guild/apply";
        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        Dictionary<string, string> param = new Dictionary<string, string>();
        // The name is URL-escaped as UTF-8 before it goes into the JSON, just like the notice in
        // the edit request.
        param.Add("name", WWW.EscapeURL(name, System.Text.Encoding.UTF8));
        string text = JsonConvert.SerializeObject(param);
        rqParams.Add(WebRQ.DEFAULT_KEY, text);
        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = (webRs) =>
            {
                // This body is parsed for any status, and callback receives the LomResponse
                // status.
                LomResponse<int> lomResp = JsonConvert.DeserializeObject<LomResponse<int>>(webRs.Text);
                callback(lomResp.status);
            }
        };
    }

    /// <summary>
    /// Approves a join request. Both the applicant id and the mail id are sent, and
    /// LomResponse&lt;object&gt; is enough because only the status is read.
    /// </summary>
    public static WebTransaction approveJoinGuild(int id, int mailId, Action<int> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/guild/approve-join";
        webRQ.AddParamKey("id");
        webRQ.AddParamKey("mailId");
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", id);
        rqParams.Add("mailId", mailId);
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
    /// Rejects a join request with the same id and mailId pair. The status is reported for every
    /// response.
    /// </summary>
    public static WebTransaction rejectJoinGuild(int id, int mailId, Action<int> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/guild/reject-join";
        webRQ.AddParamKey("id");
        webRQ.AddParamKey("mailId");
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", id);
        rqParams.Add("mailId", mailId);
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
    /// Accepts an invitation with the same id and mailId pair, reporting the status whatever it is.
    /// </summary>
    public static WebTransaction acceptInviteGuild(int id, int mailId, Action<int> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/guild/accept-invite";
        webRQ.AddParamKey("id");
        webRQ.AddParamKey("mailId");
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", id);
        rqParams.Add("mailId", mailId);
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
    /// Declines an invitation with the same id and mailId pair, reporting the status whatever it
    /// is.
    /// </summary>
    public static WebTransaction rejectInviteGuild(int id, int mailId, Action<int> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/guild/reject-invite";
        webRQ.AddParamKey("id");
        webRQ.AddParamKey("mailId");
        Dictionary<String, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", id);
        rqParams.Add("mailId", mailId);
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
}
