/*
 * Builds the user-related web transactions: login, Game Center binding, storeroom and property
 * refreshes, and saving a display name. Login fills the shared GameUserSession, starts the chat
 * engine and loads card templates. The refresh calls then merge server data into that session's
 * existing objects. Results reach the caller through the finishCallback or callback passed in,
 * which is invoked from the transaction's response callback.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

[System.CLSCompliant(false)]
public class UserDao
{
    /// <summary>
    /// Config key under which bindGameCenter stores the Game Center token data.
    /// </summary>
    public static readonly string USER_TOKEN_KEY = "userToken";

    // Method to compute MD5 hash of a string
    private static string GetMd5Hash(string input)
    {
        // Returns the 16-byte MD5 digest of the UTF-8 bytes as 32 lowercase hex characters, two
        // per byte through the x2 format.
        MD5 md5 = MD5.Create();
        byte[] inputBytes = Encoding.UTF8.GetBytes(input);
        byte[] hashBytes = md5.ComputeHash(inputBytes);

        // Convert the byte array to a hexadecimal string
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hashBytes.Length; i++)
        {
            sb.Append(hashBytes[i].ToString("x2"));
        }
        return sb.ToString();
    }

    public static WebTransaction loginWebTransaction(BaseSceneController controller, string loginType, string token, Action finishCallback)
    {
        WebTransaction webTransaction = new WebTransaction();

        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/user/login";
        webRQ.AddParamKey("loginType");
        webRQ.AddParamKey("installUUID");
        webRQ.AddParamKey("token");
        webTransaction.webRQ = webRQ;

        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("loginType", loginType);
        // The device identifier and the token are URL-escaped as UTF-8 before being placed in the
        // parameters.
        rqParams.Add("installUUID", WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier, Encoding.UTF8));
        // token 指用户注册账号时返回的唯一vaildKey
        rqParams.Add("token", WWW.EscapeURL(token, Encoding.UTF8)); // 注册返回账号的唯一标志

        webTransaction.rqParams = rqParams;

        webTransaction.callback = delegate (WebRS webRs)
        {
            GameUserSessionPack gameUserSessionPack = JsonConvert.DeserializeObject<GameUserSessionPack>(webRs.Text);
            // Only a body status of 0 is treated as a successful login.
            if (gameUserSessionPack.status == 0)
            {
                GameUserSession.reset();

                SessionUser sessionUser = gameUserSessionPack.user;
                // The zone id and name come from the current environment, not from the response.
                sessionUser.zoneId = LomWebHandler.lomEnv.id;
                sessionUser.zone = LomWebHandler.lomEnv.name;
                GameUserSession.Instance.sessionUser = sessionUser;
                GameUserSession.Instance.userBanInfo = gameUserSessionPack.userBanInfo;

                if (sessionUser.loginType == LoginType.HuaWei)
                {
                    // For HuaWei logins, the chat engine receives the MD5 hex of the token with
                    // every "UnityToken" substring removed; other login types pass the raw token.
                    string md5 = GetMd5Hash(token.Replace("UnityToken", string.Empty));
                    ChatRoomEngine.initLogin(sessionUser.apiId, md5);
                }
                else
                {
                    ChatRoomEngine.initLogin(sessionUser.apiId, token);
                }
                // Chat history is requested after initLogin has supplied the api id and the
                // credential.
                ChatRoomEngine.GetChatHistory();

                // CardUtils is initialized before the templates from the response are added one by
                // one.
                CardUtils.init();
                List<CardTemplate> cardTemplates = gameUserSessionPack.cardTemplates;
                foreach (CardTemplate cardTemplate in cardTemplates)
                {
                    CardUtils.addCardTemplate(cardTemplate);
                }

                // finishCallback runs only on the success path; a failure shows an alert that
                // quits the application when dismissed.
                finishCallback();
            }
            else
            {
                controller.Alert("验证错误，你可能需要重新安装游戏！", delegate () { Application.Quit(); });
            }
        };

        return webTransaction;
    }

    public static WebTransaction bindGameCenter(BaseSceneController controller, AppleGameCenterData gameCenterData, Action finishCallback)
    {
        WebTransaction webTransaction = new WebTransaction();

        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/user/bind-game-center";
        webRQ.AddParamKey("puk");
        webRQ.AddParamKey("token");
        webRQ.AddParamKey("sig");
        webRQ.AddParamKey("apiId");
        webTransaction.webRQ = webRQ;

        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        rqParams.Add("puk", gameCenterData.puk);
        rqParams.Add("token", WWW.EscapeURL(gameCenterData.data, Encoding.UTF8));
        rqParams.Add("sig", WWW.EscapeURL(gameCenterData.sig, Encoding.UTF8));
        // The local Game Center user id has each colon replaced by an underscore.
        rqParams.Add("apiId", Social.localUser.id.Replace(":", "_"));

        webTransaction.rqParams = rqParams;

        webTransaction.callback = delegate (WebRS webRs)
        {
            LomResponse<int> lomResponse = JsonConvert.DeserializeObject<LomResponse<int>>(webRs.Text);
            // Statuses 0 and 1 save the token and continue. Statuses 2 to 4 also save it but
            // restart the game after an alert. Any other status shows an alert and quits.
            if (lomResponse.status == 0 || lomResponse.status == 1)
            {
                LomConfigFactory.Instance.setValue(USER_TOKEN_KEY, gameCenterData.data);
                finishCallback();
            }
            else if (lomResponse.status == 2 || lomResponse.status == 3 || lomResponse.status == 4)
            {
                LomConfigFactory.Instance.setValue(USER_TOKEN_KEY, gameCenterData.data);
                LomAlert.Show(controller, "Game Center已登录，将会载入此账号已保存的记录!", delegate () { LomSceneManager.restartGame(); }, true);
            }
            else
            {
                controller.Alert("签名错误！", delegate () { Application.Quit(); });
            }
        };

        return webTransaction;
    }

    public static WebTransaction refreshUserStoreroomWebTransaction()
    {
        return new WebTransaction()
        {
            webRQ = getUserStoreroomWebRQ(),
            rqParams = new Dictionary<string, object>(),
            callback = delegate (WebRS webRs)
            {
                // The storeroom is merged into the session's existing object through update rather
                // than replaced.
                UserStoreroom userStoreroom = JsonConvert.DeserializeObject<UserStoreroom>(webRs.Text);
                GameUserSession.Instance.userStoreroom.update(userStoreroom);
            }
        };
    }

    public static WebTransaction refreshUserPropertiesWebTransaction(Action finishCallback)
    {
        return new WebTransaction()
        {
            webRQ = QuestDao.getUserPropertiesWebRQ(),
            rqParams = new Dictionary<string, object>(),
            callback = delegate (WebRS webRs)
            {
                UserProperties userProperties = JsonConvert.DeserializeObject<UserProperties>(webRs.Text);
                GameUserSession.Instance.userProperties.update(userProperties);

                finishCallback();
            }
        };
    }

    public static WebTransaction refreshUserPropertiesWebTransaction()
    {
        // Passes an empty delegate so the other overload can invoke finishCallback without a null
        // check.
        return refreshUserPropertiesWebTransaction(delegate () { });
    }

    public static WebRQ getUserStoreroomWebRQ()
    {
        // This request registers no parameter keys and is reused by
        // refreshUserStoreroomWebTransaction.
        WebRQ webRQ = new WebRQ();
        webRQ.Url = "/user-storeroom/get";
        return webRQ;
    }

    public static WebTransaction saveName(string name, Action<LomResponse<int>> callback)
    {
        WebRQ webRQ = new WebRQ();
        // The name is sent in a POST body: it is URL-escaped, wrapped in a JSON object with a
        // single name field and stored under WebRQ.DEFAULT_KEY.
        webRQ.Method = WebRQ.HttpMethod.Post;
        webRQ.Url = "/user/save-user-info";

        Dictionary<string, object> rqParams = new Dictionary<string, object>();
        Dictionary<string, string> temParams = new Dictionary<string, string>()
        {
            { "name", WWW.EscapeURL(name, Encoding.UTF8) }
        };

        string _body = JsonConvert.SerializeObject(temParams);

        rqParams.Add(WebRQ.DEFAULT_KEY, _body);

        return new WebTransaction()
        {
            webRQ = webRQ,
            rqParams = rqParams,
            callback = delegate (WebRS webRs)
            {
                // Non-success responses never reach the callback.
                if (webRs.StatusCode.Equals(WebRS.STATUS_SUCCESS))
                {
                    LomResponse<int> lomResponse = JsonConvert.DeserializeObject<LomResponse<int>>(webRs.Text);
                    callback(lomResponse);
                }
            }
        };
    }
}
