/*
 * Caches server-provided user variables as strings in a static dictionary and falls back to
 * ConfigDao for keys the server did not send. Typed getters parse the string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

public class UserVarDao
{
    private static readonly Dictionary<string, string> data = new Dictionary<string, string>();

    public static WebTransaction createWebTransaction(Action callback)
    {
        WebTransaction webTransaction = new WebTransaction();

        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/config/user-vars";
        webTransaction.webRQ = webRQ;

        webTransaction.rqParams = new Dictionary<string, object>();

        webTransaction.callback = delegate (WebRS webRs)
        {
            // The cache is cleared and refilled from the body whatever the status code; only the
            // callback waits for success.
            data.Clear();

            List<UserVar> userVars = JsonConvert.DeserializeObject<List<UserVar>>(webRs.Text);
            foreach (UserVar userVar in userVars)
            {
                // A key repeated in the response makes Dictionary.Add throw.
                data.Add(userVar.k, userVar.v);
            }

            if (callback != null && webRs.StatusCode.Equals(WebRS.STATUS_SUCCESS))
            {
                callback();
            }
        };

        return webTransaction;
    }

    public static string getValue(string key)
    {
        if (data.ContainsKey(key))
        {
            return data[key];
        }

        return ConfigDao.getValue(key);
    }

    public static int getInt(string key)
    {
        string value = getValue(key);
        // int.Parse and bool.Parse throw on a null or malformed value; bool.Parse accepts only
        // true or false, ignoring case.
        return int.Parse(value);
    }

    public static bool getBool(string key)
    {
        string value = getValue(key);
        return bool.Parse(value);
    }

    public static float getFloat(string key)
    {
        string value = getValue(key);
        // Parsed with the invariant culture, so the decimal separator is always a dot.
        return float.Parse(value, CultureInfo.InvariantCulture);
    }
}
