/*
 * Builds WebTransaction objects for the gear endpoints. Each method fills a WebRQ with a URL and
 * its parameter keys, puts the matching values in rqParams, and attaches a callback that parses
 * the JSON reply with Json.NET. The transactions are returned, not sent; whatever runs them later
 * calls the callback with the WebRS. createWebTransaction and updateEquipedGear both keep the
 * static equipedGears cache of the session user's equipped gear, and getEquipedGears exposes that
 * cache.
 */
using Newtonsoft.Json;
using Proyecto26;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GearDao
{
    /// <summary>
    /// Cache of equipped gear, grouped first by gearCandidate.id and then by gear id. For example,
    /// gears 7 and 9 of candidate 3 give {3: {7, 9}}. It is filled by createWebTransaction's
    /// callback and edited in place by updateEquipedGear; because it is static, every caller shares
    /// it.
    /// </summary>
    private static Dictionary<int, Dictionary<int, Gear>> equipedGears = new Dictionary<int, Dictionary<int, Gear>>();

    /// <summary>
    /// Loads the session user's grids from the same endpoint as getUserGearGrids and rebuilds the
    /// cache instead of calling back to a caller. The user id is read from GameUserSession when the
    /// transaction is built, so a session user must exist by then.
    /// </summary>
    public static WebTransaction createWebTransaction()
    {
        WebRQ webRq = new WebRQ();
        webRq.Url = "/gear/user-grids";
        // The key registered with AddParamKey has to match the rqParams key added below for the
        // value to be sent.
        webRq.AddParamKey("id");

        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", GameUserSession.Instance.sessionUser.id);

        WebTransaction webTransaction = new WebTransaction()
        {
            webRQ = webRq,
            rqParams = rqParams,
            callback = (WebRS webRs) =>
            {
                // This callback parses the body without looking at StatusCode, unlike the other
                // callbacks in this class.
                List<UserGearGrid> userGearGrids = JsonConvert.DeserializeObject<List<UserGearGrid>>(webRs.Text);

                // Clearing first makes each reply replace the cache rather than merge into it.
                equipedGears.Clear();
                foreach (UserGearGrid userGearGrid in userGearGrids)
                {
                    Gear gear = userGearGrid.gear;
                    // Grids with no gear are empty slots and are skipped.
                    if (gear != null)
                    {
                        int gearId = gear.gearCandidate.id;
                        if (!equipedGears.ContainsKey(gearId))
                        {
                            Dictionary<int, Gear> dictionary = new Dictionary<int, Gear>();
                            equipedGears.Add(gearId, dictionary);
                        }

                        Dictionary<int, Gear> dictionaryGear = equipedGears[gearId];
                        // Add throws ArgumentException if two grids in one reply carry the same
                        // gear id under the same candidate.
                        dictionaryGear.Add(gear.id, gear);
                    }
                }
            }
        };

        return webTransaction;
    }

    /// <summary>
    /// Applies an equip swap to the cache locally, with no server call: oldGear is removed and
    /// newGear is added, and either may be null. oldGear's candidate must already be cached, or the
    /// indexer throws KeyNotFoundException. newGear's id must not already be under its candidate,
    /// or Add throws.
    /// </summary>
    public static void updateEquipedGear(Gear oldGear, Gear newGear)
    {
        if (oldGear != null)
        {
            int gearId = oldGear.gearCandidate.id;
            Dictionary<int, Gear> dictionaryGear = equipedGears[gearId];

            dictionaryGear.Remove(oldGear.id);
            // Dropping the emptied bucket keeps only candidates with at least one equipped gear;
            // for example, removing gear 9 from {3: {9}} removes key 3 entirely.
            if (dictionaryGear.Count == 0)
            {
                equipedGears.Remove(gearId);
            }
        }
        if (newGear != null)
        {
            int gearId = newGear.gearCandidate.id;

            if (!equipedGears.ContainsKey(gearId))
            {
                Dictionary<int, Gear> dictionary = new Dictionary<int, Gear>();
                equipedGears.Add(gearId, dictionary);
            }
            Dictionary<int, Gear> dictionaryGear = equipedGears[gearId];
            dictionaryGear.Add(newGear.id, newGear);
        }
    }

    /// <summary>
    /// Returns the cache object itself, so any change a caller makes shows up in every later read
    /// and in updateEquipedGear.
    /// </summary>
    public static Dictionary<int, Dictionary<int, Gear>> getEquipedGears()
    {
        return equipedGears;
    }

    /// <summary>
    /// Asks the server to make a gear of the given type. The callback runs only on a success status
    /// and receives the whole LomResponse, which leaves checking the response status to the caller.
    /// </summary>
    public static WebTransaction make(GearType gearType, Action<LomResponse<Gear>> callback)
    {
        WebRQ webRq = new WebRQ();
        webRq.Url = "/gear/make";
        webRq.AddParamKey("type");

        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("type", gearType);

        WebTransaction webTransaction = new WebTransaction()
        {
            webRQ = webRq,
            rqParams = rqParams,
            callback = (WebRS webRs) =>
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    LomResponse<Gear> response = JsonConvert.DeserializeObject<LomResponse<Gear>>(webRs.Text);
                    callback(response);
                }
            }
        };

        return webTransaction;
    }

    /// <summary>
    /// Fetches any user's grids and passes the raw list on; the cache is not touched.
    /// </summary>
    public static WebTransaction getUserGearGrids(int userId, Action<List<UserGearGrid>> callback)
    {
        WebRQ webRq = new WebRQ();
        webRq.Url = "/gear/user-grids";
        webRq.AddParamKey("id");

        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", userId);

        WebTransaction webTransaction = new WebTransaction()
        {
            webRQ = webRq,
            rqParams = rqParams,
            callback = (WebRS webRs) =>
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    List<UserGearGrid> response = JsonConvert.DeserializeObject<List<UserGearGrid>>(webRs.Text);
                    callback(response);
                }
            }
        };

        return webTransaction;
    }

    /// <summary>
    /// Sends the same request as getUserGearGrids, but groups the gear into a new
    /// candidate-to-gear-id map with the same shape and duplicate rule as the cache, leaving the
    /// cache unchanged.
    /// </summary>
    public static WebTransaction getUserEquipedGears(int userId, Action<Dictionary<int, Dictionary<int,Gear>>> callback)
    {
        WebRQ webRq = new WebRQ();
        webRq.Url = "/gear/user-grids";
        webRq.AddParamKey("id");

        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", userId);

        WebTransaction webTransaction = new WebTransaction()
        {
            webRQ = webRq,
            rqParams = rqParams,
            callback = (WebRS webRs) =>
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    List<UserGearGrid> userGearGrids = JsonConvert.DeserializeObject<List<UserGearGrid>>(webRs.Text);

                    Dictionary<int, Dictionary<int, Gear>> gearByCandidate = new Dictionary<int, Dictionary<int, Gear>>();

                    foreach (UserGearGrid userGearGrid in userGearGrids)
                    {
                        Gear gear = userGearGrid.gear;
                        if (gear != null)
                        {
                            int gearId = gear.gearCandidate.id;
                            if (!gearByCandidate.ContainsKey(gearId))
                            {
                                Dictionary<int, Gear> dictionary = new Dictionary<int, Gear>();
                                gearByCandidate.Add(gearId, dictionary);
                            }

                            Dictionary<int, Gear> dictionaryGear = gearByCandidate[gearId];
                            dictionaryGear.Add(gear.id, gear);
                        }
                    }

                    callback(gearByCandidate);
                }
            }
        };

        return webTransaction;
    }

    /// <summary>
    /// No parameter keys are registered, so the request is built with an empty parameter set. The
    /// parsed gear list reaches the callback only on a success status.
    /// </summary>
    public static WebTransaction getUserGears(Action<List<Gear>> callback)
    {
        WebRQ webRq = new WebRQ();
        webRq.Url = "/gear/user-gears";

        Dictionary<string, object> rqParams = new Dictionary<string, object>();

        WebTransaction webTransaction = new WebTransaction()
        {
            webRQ = webRq,
            rqParams = rqParams,
            callback = (WebRS webRs) =>
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    List<Gear> response = JsonConvert.DeserializeObject<List<Gear>>(webRs.Text);
                    callback(response);
                }
            }
        };

        return webTransaction;
    }

    /// <summary>
    /// Posts the whole grid list as a single JSON string under WebRQ.DEFAULT_KEY. The callback gets
    /// true only when the reply's status field is 0, and it is never called on a non-success HTTP
    /// status.
    /// </summary>
    public static WebTransaction saveUserGearGrids(List<UserGearGrid> saveUserGearGrids, Action<bool> callback)
    {
        WebRQ webRq = new WebRQ();
        webRq.Url = "/gear/save-user-grids";
        webRq.Method = WebRQ.HttpMethod.Post;

        string jsonOfGearGrids = JsonConvert.SerializeObject(saveUserGearGrids);

        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        rqParams.Add(WebRQ.DEFAULT_KEY, jsonOfGearGrids);

        WebTransaction webTransaction = new WebTransaction()
        {
            webRQ = webRq,
            rqParams = rqParams,
            callback = (WebRS webRs) =>
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    LomResponse<int> response = JsonConvert.DeserializeObject<LomResponse<int>>(webRs.Text);
                    callback(response.status == 0);
                }
            }
        };

        return webTransaction;
    }

    /// <summary>
    /// Requests one gear by id and forwards the full parsed LomResponse on a success status.
    /// </summary>
    public static WebTransaction getDetails(int id, Action<LomResponse<Gear>> callback)
    {
        WebRQ webRq = new WebRQ();
        webRq.Url = "/gear/details";
        webRq.AddParamKey("id");

        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", id);

        WebTransaction webTransaction = new WebTransaction()
        {
            webRQ = webRq,
            rqParams = rqParams,
            callback = (WebRS webRs) =>
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    LomResponse<Gear> response = JsonConvert.DeserializeObject<LomResponse<Gear>>(webRs.Text);
                    callback(response);
                }
            }
        };

        return webTransaction;
    }

    /// <summary>
    /// Follows the same pattern as getDetails against the recycle endpoint, returning the reply as
    /// LomResponse&lt;Gear&gt;.
    /// </summary>
    public static WebTransaction recycle(int id, Action<LomResponse<Gear>> callback)
    {
        WebRQ webRq = new WebRQ();
        webRq.Url = "/gear/recycle";
        webRq.AddParamKey("id");

        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("id", id);

        WebTransaction webTransaction = new WebTransaction()
        {
            webRQ = webRq,
            rqParams = rqParams,
            callback = (WebRS webRs) =>
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    LomResponse<Gear> response = JsonConvert.DeserializeObject<LomResponse<Gear>>(webRs.Text);
                    callback(response);
                }
            }
        };

        return webTransaction;
    }

    /// <summary>
    /// The int argument is sent as the "amount" parameter. The callback reports true when the
    /// reply's status is 0, and it is skipped on a non-success HTTP status.
    /// </summary>
    public static WebTransaction buyGearMaterial(int gearMaterial, Action<bool> callback)
    {
        WebRQ webRq = new WebRQ();
        webRq.Url = "/gear/buy-material";
        webRq.AddParamKey("amount");

        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("amount", gearMaterial);

        WebTransaction webTransaction = new WebTransaction()
        {
            webRQ = webRq,
            rqParams = rqParams,
            callback = (WebRS webRs) =>
            {
                if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
                {
                    LomResponse<bool> response = JsonConvert.DeserializeObject<LomResponse<bool>>(webRs.Text);
                    callback(response.status == 0);
                }
            }
        };

        return webTransaction;
    }
}
