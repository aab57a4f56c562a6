/*
 * Builds the web transactions for wars: joining, fetching, declaring, handling ally invitations
 * and reading battle replays. Each method registers its parameter keys on a WebRQ, fills a
 * matching parameter dictionary and returns a WebTransaction whose callback parses the body into a
 * LomResponse. Most callbacks run only on a success status code. join parses and calls back on any
 * status, and listBattles calls back with a status of -1 on failure.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

public class WarDao
{
    /// <summary>
    /// join has no status check: whatever body comes back is parsed and handed to the callback.
    /// </summary>
    public static WebTransaction join(int id, Action<LomResponse<War>> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/war/join";
        webRQ.AddParamKey("id");

        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        // The war id is sent as id; the key passed to AddParamKey and the rqParams key must stay
        // identical.
        rqParams.Add("id", id);

        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = delegate (WebRS webRs)
            {
                LomResponse<War> lomResponse = JsonConvert.DeserializeObject<LomResponse<War>>(webRs.Text);
                callback(lomResponse);
            }
        };
    }

    public static WebTransaction getPreparingWar(Action<LomResponse<War>> callback)
    {
        WebRQ webRQ = new WebRQ();
        // getPreparingWar takes no war id, so no key is registered with AddParamKey.
        webRQ.Url = "/war/get-preparing-war";

        // No parameters are sent, so the dictionary stays empty but is still supplied.
        Dictionary<string, object> rqParams = new Dictionary<string, object>();

        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = delegate (WebRS webRs)
            {
                // A non-success status drops the response without calling back.
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    LomResponse<War> lomResponse = JsonConvert.DeserializeObject<LomResponse<War>>(webRs.Text);
                    callback(lomResponse);
                }
            }
        };
    }

    public static WebTransaction get(int id, Action<LomResponse<War>> callback)
    {
        WebRQ webRQ = new WebRQ();
        // Same shape as join, but with a success check before parsing.
        webRQ.Url = "/war/get";
        webRQ.AddParamKey("id");

        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", id);

        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = delegate (WebRS webRs)
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    LomResponse<War> lomResponse = JsonConvert.DeserializeObject<LomResponse<War>>(webRs.Text);
                    callback(lomResponse);
                }
            }
        };
    }

    public static WebTransaction declare(int id, Action<LomResponse<War>> callback)
    {
        WebRQ webRQ = new WebRQ();
        // Declaring uses the same id parameter and success check as get.
        webRQ.Url = "/war/declare";
        webRQ.AddParamKey("id");

        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", id);

        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = delegate (WebRS webRs)
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    LomResponse<War> lomResponse = JsonConvert.DeserializeObject<LomResponse<War>>(webRs.Text);
                    callback(lomResponse);
                }
            }
        };
    }

    public static WebTransaction inviteAlly(int id, GuildStoreroom allyGift, Action<LomResponse<WarAlly>> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/war/invite-ally";
        // The ally gift is flattened into four dotted keys, one per resource, each read from the
        // matching GuildStoreroom field.
        webRQ.AddParamKey("id");
        webRQ.AddParamKey("allyGift.diamond");
        webRQ.AddParamKey("allyGift.wood");
        webRQ.AddParamKey("allyGift.mineral");
        webRQ.AddParamKey("allyGift.crystal");

        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", id);
        // Gift amounts come straight from the GuildStoreroom argument, which must not be null
        // because its fields are read here.
        rqParams.Add("allyGift.diamond", allyGift.diamond);
        rqParams.Add("allyGift.wood", allyGift.wood);
        rqParams.Add("allyGift.mineral", allyGift.mineral);
        rqParams.Add("allyGift.crystal", allyGift.crystal);

        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = delegate (WebRS webRs)
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    LomResponse<WarAlly> lomResponse = JsonConvert.DeserializeObject<LomResponse<WarAlly>>(webRs.Text);
                    callback(lomResponse);
                }
            }
        };
    }

    public static WebTransaction rejectAllyInvitation(int id, Action<LomResponse<WarAlly>> callback)
    {
        WebRQ webRQ = new WebRQ();
        // Rejecting and accepting an invitation differ only in URL; both return a WarAlly response
        // on success.
        webRQ.Url = "/war/invite-ally-reject";
        webRQ.AddParamKey("id");

        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", id);

        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = delegate (WebRS webRs)
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    LomResponse<WarAlly> lomResponse = JsonConvert.DeserializeObject<LomResponse<WarAlly>>(webRs.Text);
                    callback(lomResponse);
                }
            }
        };
    }

    public static WebTransaction acceptAllyInvitation(int id, Action<LomResponse<WarAlly>> callback)
    {
        WebRQ webRQ = new WebRQ();
        // Accepting uses the same id key, and the callback receives the WarAlly response only on
        // success.
        webRQ.Url = "/war/invite-ally-accept";
        webRQ.AddParamKey("id");

        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", id);

        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = delegate (WebRS webRs)
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    LomResponse<WarAlly> lomResponse = JsonConvert.DeserializeObject<LomResponse<WarAlly>>(webRs.Text);
                    callback(lomResponse);
                }
            }
        };
    }

    public static WebTransaction getBattle(int warId, int replayId, Action<LomResponse<BattleReplay>> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/war/get-battle";
        // The war id goes under id and the replay under replayId.
        webRQ.AddParamKey("id");
        webRQ.AddParamKey("replayId");

        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", warId);
        rqParams.Add("replayId", replayId);

        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = delegate (WebRS webRs)
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    LomResponse<BattleReplay> lomResponse = JsonConvert.DeserializeObject<LomResponse<BattleReplay>>(webRs.Text);

                    // Only a status of 0 carries replay data here; in that case, every attacker
                    // and defender party is passed through PartyUtils.OrganizeParty before the
                    // callback sees it.
                    if (lomResponse.status == 0)
                    {
                        BattleReplay replay = lomResponse.data;
                        BattleResult result = replay.battleResult;
                        // Parties are organized attackers first, then defenders.
                        foreach (Party party in result.attackerParties)
                        {
                            PartyUtils.OrganizeParty(party);
                        }
                        foreach (Party party in result.defenderParties)
                        {
                            PartyUtils.OrganizeParty(party);
                        }
                    }

                    // The callback runs for any parsed body status, organized or not.
                    callback(lomResponse);
                }
            }
        };
    }

    public static WebTransaction nextBattle(int warId, int replayId, Action<LomResponse<BattleReplay>> callback)
    {
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/war/next-battle";
        // Same two keys as getBattle; only the URL and the post-processing differ.
        webRQ.AddParamKey("id");
        webRQ.AddParamKey("replayId");

        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", warId);
        rqParams.Add("replayId", replayId);

        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = delegate (WebRS webRs)
            {
                // Unlike getBattle, nextBattle hands the replay over without organizing its
                // parties.
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    LomResponse<BattleReplay> lomResponse = JsonConvert.DeserializeObject<LomResponse<BattleReplay>>(webRs.Text);
                    callback(lomResponse);
                }
            }
        };
    }

    public static WebTransaction listBattles(int warId, Action<LomResponse<List<BattleReplay>>> callback)
    {
        WebRQ webRQ = new WebRQ();
        // listBattles sends only the war id and expects a list of replays in the response data.
        webRQ.Url = "/war/list-battles";
        webRQ.AddParamKey("id");

        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", warId);

        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = delegate (WebRS webRs)
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    // The server's response is passed through unchanged on success.
                    LomResponse<List<BattleReplay>> lomResponse = JsonConvert.DeserializeObject<LomResponse<List<BattleReplay>>>(webRs.Text);
                    callback(lomResponse);
                }
                else
                {
                    // On failure, a new response with its status set to -1 is built, so the caller
                    // is notified either way.
                    LomResponse<List<BattleReplay>> lomResponse = new LomResponse<List<BattleReplay>>();
                    lomResponse.status = -1;
                    callback(lomResponse);
                }
            }
        };
    }
}
