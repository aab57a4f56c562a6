/*
 * Sends the game's HTTP requests and image downloads through coroutines started on a scene
 * controller. GetText builds the URL from lomEnv.game and the request's parameter keys, replays
 * the last Set-Cookie value as a Cookie header, and waits with a frame-counted timeout before
 * reporting a WebRS status. The three handle methods then decide whether to run the transaction
 * callback, show an alert or restart the game. Texture loads check the current controller's
 * texture cache, then a file under persistentDataPath, then the server, and share in-flight
 * downloads through DOWNLOAD_LISTENERS.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;

[CLSCompliantAttribute(false)]
public class LomWebHandler
{
    public static readonly LomRunMode RUN_MODE = LomRunMode.Prod;

    /// <summary>
    /// Its game value is prefixed to every relative request URL and every texture URI, so it must
    /// be set before the first request.
    /// </summary>
    public static LomServer lomEnv;

    public static readonly String LOCAL_SERVER = "127.0.0.1";

    /// <summary>
    /// Measured in seconds of summed Time.deltaTime, which follows Time.timeScale rather than
    /// wall-clock time.
    /// </summary>
    public static readonly int TIME_OUT = 20;

    /// <summary>
    /// Holds the raw Set-Cookie value from the latest successful response. Null or empty means no
    /// Cookie header is sent.
    /// </summary>
    public static String lastSessionID;

    private static GameObject loadingObject;

    /// <summary>
    /// Holds downloads in progress, keyed by cache file name, each with the listeners waiting for
    /// that image.
    /// </summary>
    private static Dictionary<String, List<Action<Texture2D>>> DOWNLOAD_LISTENERS = new Dictionary<string, List<Action<Texture2D>>>();

    /// <summary>
    /// Runs queued transactions strictly one after another: the next request starts inside the
    /// previous response handler, after its callback has run, so later callbacks can rely on what
    /// earlier ones stored. The queue must not be empty, because Dequeue throws on an empty queue.
    /// On any non-success status the alert restarts the game, and neither the rest of the queue nor
    /// finishCallback runs.
    /// </summary>
    public static void handleWebTransactionQueue(BaseSceneController controller, Queue<WebTransaction> webQueue, Action finishCallback)
    {
        WebTransaction webTransaction = webQueue.Dequeue();
        controller.StartCoroutine(GetText(webTransaction.webRQ, webTransaction.rqParams, delegate (WebRS webRs) {
            int status = webRs.StatusCode;
            if (status == WebRS.STATUS_SUCCESS) {
                webTransaction.callback(webRs);
                if (webQueue.Count > 0) {
                    handleWebTransactionQueue(controller, webQueue, finishCallback);
                } else if (finishCallback != null) {
                    finishCallback();
                }
            } else if (status == WebRS.STATUS_SESSION_EXPIRED) {
                LomAlert.Show(controller, "会话已过期，请重新登录!", delegate {
                    LomSceneManager.restartGame();
                }, true);
            } else if (status == -2) {
                LomAlert.Show(controller, "服务器错误!", delegate {
                    LomSceneManager.restartGame();
                }, true);
            } else {
                LomAlert.Show(controller, "网络错误!", delegate {
                    LomSceneManager.restartGame();
                }, true);
            }
        }));
    }

    private static void HideLoading() {
        if (loadingObject != null)
        {
            UnityEngine.Object.Destroy(loadingObject);
        }
    }
    
    /// <summary>
    /// Pauses the controller and shows the loading prefab until the single response arrives, then
    /// resumes and hides it whatever the status. Server and network errors still reach the
    /// transaction callback once the alert closes, so that callback must check webRs.StatusCode.
    /// Only an expired session restarts the game here.
    /// </summary>
    public static void handleWebTransaction(BaseSceneController controller, WebTransaction webTransaction)
    {
        controller.Pause();
        loadingObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/common/common_loading"));
        controller.StartCoroutine(GetText(webTransaction.webRQ, webTransaction.rqParams, delegate (WebRS webRs) {
            controller.Resume();
            HideLoading();
            int status = webRs.StatusCode;
            if (status == WebRS.STATUS_SUCCESS) {
                webTransaction.callback(webRs);
            } else if (status == WebRS.STATUS_SESSION_EXPIRED) {
                LomAlert.Show(controller, "会话已过期，请重新登录!", delegate {
                    LomSceneManager.restartGame();
                }, true);
            } else if (status == -2) {
                controller.Alert("服务器错误!", delegate {
                    webTransaction.callback(webRs);
                });
            } else {
                controller.Alert("网络错误!", delegate {
                    webTransaction.callback(webRs);
                });
            }
        }));
    }

    /// <summary>
    /// Calls the transaction callback first for every status, without pausing or a loading overlay,
    /// and only then alerts. Every failing status then restarts the game.
    /// </summary>
    public static void handleQuestWebTransaction(BaseSceneController controller, WebTransaction webTransaction)
    {
        controller.StartCoroutine(GetText(webTransaction.webRQ, webTransaction.rqParams, delegate (WebRS webRs) {
            webTransaction.callback(webRs);
            int status = webRs.StatusCode;
            if (status == WebRS.STATUS_SUCCESS) {
            } else if (status == WebRS.STATUS_SESSION_EXPIRED) {
                LomAlert.Show(controller, "会话已过期，请重新登录!", delegate {
                    LomSceneManager.restartGame();
                }, true);
            } else if (status == -2) {
                LomAlert.Show(controller, "服务器错误!", delegate {
                    LomSceneManager.restartGame();
                }, true);
            } else {
                LomAlert.Show(controller, "网络错误!", delegate {
                    LomSceneManager.restartGame();
                }, true);
            }
        }));
    }

    /// <summary>
    /// Calls callback once, after the request finishes, fails or times out. A POST must carry its
    /// body under WebRQ.DEFAULT_KEY in rqParams, which is sent as the form field jsonMsg.
    /// </summary>
    public static IEnumerator GetText(WebRQ webRQ, Dictionary<String, object> rqParams, WebResultCallback callback)
    {
        String origUrl = webRQ.UseAbsoluteUrl ? webRQ.Url : lomEnv.game + webRQ.Url;
        String url = origUrl;
        // Each key is appended as key=value& and the trailing & is then cut. For example, keys
        // [id, page] with {id: 5, page: 2} give ?id=5&page=2. A key absent from rqParams gives id=
        // with an empty value.
        if (webRQ.ParamKeys.Count > 0) {
            url += "?";
            foreach (String paramKey in webRQ.ParamKeys) {
                object paramValue;
                rqParams.TryGetValue(paramKey, out paramValue);
                url += paramKey + "=" + paramValue;
                url += "&";
            }
            url = url.Remove(url.Length - 1);
        }
        WWW www;
        if (lastSessionID != null && !lastSessionID.Equals(String.Empty)) {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", lastSessionID);
            if (webRQ.Method == WebMethod.GET) {
                www = new WWW(url, null, headers);
            } else {
                String jsonMsg = rqParams[WebRQ.DEFAULT_KEY].ToString();
                WWWForm form = new WWWForm();
                form.AddField("jsonMsg", jsonMsg);
                www = new WWW(url, form.data, headers);
            }
        }
        else
        {
            if (webRQ.Method == WebMethod.GET)
            {
                www = new WWW(url);
            }
            else
            {
                String jsonMsg = rqParams[WebRQ.DEFAULT_KEY].ToString();
                WWWForm form = new WWWForm();
                form.AddField("jsonMsg", jsonMsg);
                www = new WWW(url, form.data);
            }
        }

        float timer = 0.0f;
        bool isTimeout = false;
        // Polls once per frame. After more than TIME_OUT seconds the request is disposed and
        // reported as -1.
        while (!www.isDone) {
            if (timer > TIME_OUT) {
                isTimeout = true;
                break;
            }
            timer += Time.deltaTime;
            yield return null;
        }

        bool rqSuccess = true;
        int responseCode = 200;
        if (isTimeout) {
            www.Dispose();
            rqSuccess = false;
            responseCode = -1;
        } else if (www.error != null) {
            responseCode = getResponseCode(www);
            rqSuccess = false;
        }
        WebRS webRs = new WebRS();
        if (rqSuccess) {
            if (www.responseHeaders != null && www.responseHeaders.ContainsKey ("SET-COOKIE")) {
                String sessionKey = www.responseHeaders["SET-COOKIE"];
                lastSessionID = sessionKey;
            }
            webRs.Text = www.text;
            // A non-empty body that starts with neither { nor [ becomes -2; an empty or null body
            // keeps 200. For example, an HTML page returned with HTTP 200 is reported as -2.
            if (www.text != null && !www.text.Equals(String.Empty) && !www.text.StartsWith ("{") && !www.text.StartsWith ("[")) {
                responseCode = -2;
            }
        }
        webRs.StatusCode = responseCode;
        callback(webRs);
    }

    /// <summary>
    /// Returns 0 when the request or its headers are missing and -404 when there is no STATUS
    /// header. Otherwise it returns the number parsed from the status line.
    /// </summary>
    public static int getResponseCode(WWW request){
        int result = 0;
        if (request == null || request.responseHeaders == null) {
            return result;
        }

        if (!request.responseHeaders.ContainsKey("STATUS")) {
            return -404;
        }

        result = parseResponseCode(request.responseHeaders["STATUS"]);
        return result;
    }

    /// <summary>
    /// Reads the second space-separated word, so "HTTP/1.1 503 Service Unavailable" gives 503. A
    /// line with fewer than three words, such as "HTTP/1.1 200", gives 0, and so does a non-numeric
    /// second word, because TryParse sets result to 0 when it fails.
    /// </summary>
    private static int parseResponseCode(string statusLine){
        int result = 0;
        string[] components = statusLine.Split(' ');
        if (components.Length < 3) {
            return result;
        }

        if (!int.TryParse(components[1], out result)) {
            return result;
        }
        return result;
    }

    public static IEnumerator GetTexture(String uri, GameObject beReplacedGameObject){
        return GetTexture(uri, beReplacedGameObject, false, false);
    }

    public static IEnumerator GetTexture(String uri, GameObject beReplacedGameObject, bool flipX, bool isBlackWhite){
        return GetTexture(uri, beReplacedGameObject, flipX, isBlackWhite, null);
    }

    /// <summary>
    /// The URI is always taken relative to lomEnv.game. callback runs after the image is set, even
    /// when the target is null, but never when the load fails.
    /// </summary>
    public static IEnumerator GetTexture(String uri, GameObject beReplacedGameObject, bool flipX, bool isBlackWhite, Action callback)
    {
        String URL = lomEnv.game + uri;
        Action<Texture2D> listener = delegate (Texture2D texture) {
            if (beReplacedGameObject != null) {
                UnityEngine.UI.Image image = (UnityEngine.UI.Image)beReplacedGameObject.GetComponent("Image");
                RectTransform parentRect = beReplacedGameObject.GetComponent<RectTransform>();
                float width = parentRect.sizeDelta.x;
                float height = parentRect.sizeDelta.y;
                Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1f);
                image.sprite = sprite;
                RectTransform lRect = image.gameObject.GetComponent<RectTransform>();
                lRect.sizeDelta = new Vector2(width, height);
                Vector3 lv3 = lRect.localScale;
                if (flipX) {
                    // Mirrors the image by negating the x scale; the z scale becomes 0.
                    image.transform.localScale = new Vector3(lv3.x * -1.0f, lv3.y, 0.0f);
                }
                image.enabled = true;
                if (isBlackWhite) {
                    // Greys the texture in place after the sprite is made, so the sprite shows
                    // grey pixels. This same instance is held in the scene's texture cache, so
                    // later loads of this path in that scene also get grey pixels.
                    makeBlackWhite(texture);
                }
            }
            if (callback != null) {
                callback();
            }
        };
        return getCachedWWW(URL, listener);
    }

    /// <summary>
    /// This is not an iterator: the cache checks, listener registration and request start all run
    /// at call time. Only the returned doLoad waits, once it is run as a coroutine.
    /// </summary>
    private static IEnumerator getCachedWWW(String url, Action<Texture2D> listener)
    {
        var dataPath = Application.persistentDataPath;
        String pattern = @".*/";
        String replacement = "File_";
        Regex rgx = new Regex(pattern);
        // Everything up to the last slash becomes File_, then everything from the first remaining
        // dot is cut. A URL ending in /img/card_12.png maps to File_card_12, so URLs with the same
        // last segment share one cache file.
        string outputName = rgx.Replace(url, replacement);
        rgx = new Regex(@"\..*");
        outputName = rgx.Replace(outputName, String.Empty);
        dataPath += "/" + outputName;
        String filePath = dataPath;
        bool web = false;

        WWW www;
        Action<Texture2D> downloadListener;
        ConcurrentDictionary<String, Texture2D> textures = LomSceneManager.getCurrentController().textures;
        // The in-memory cache is keyed by the full file path and is checked before the disk and
        // the network.
        if (textures.ContainsKey(dataPath))
        {
            return doLoad(dataPath, textures, listener);
        }

        bool shouldInvokeListeners = true;
        if (File.Exists(dataPath))
        {
            String tmpFilePath = "file://" + filePath;
            www = new WWW(tmpFilePath);
            downloadListener = delegate (Texture2D texture) {
                listener(texture);
            };
        }
        else
        {
            //动态下载的图片，防止重复，此处只请求一次，其他监听器因此监听列表结果
            List<Action<Texture2D>> downloadListeners;
            web = true;
            // A download for this name is already in flight. This listener joins its list, and
            // this call's own request, although still created below, is discarded by doLoad. The
            // first caller's completion calls every listener in the list.
            if (DOWNLOAD_LISTENERS.ContainsKey(outputName))
            {
                downloadListeners = DOWNLOAD_LISTENERS[outputName];
                shouldInvokeListeners = false;
            }
            else
            {
                downloadListeners = new List<Action<Texture2D>>();
                DOWNLOAD_LISTENERS.Add(outputName, downloadListeners);
            }
            downloadListeners.Add(listener);

            // Drops the entry after calling the listeners, so a later call reads the saved file
            // instead of joining a finished download.
            downloadListener = delegate (Texture2D texture) {
                foreach (Action<Texture2D> downloadListenerFrok in downloadListeners)
                {
                    downloadListenerFrok(texture);
                }
                DOWNLOAD_LISTENERS.Remove(outputName);
            };

            if (lastSessionID != null && !lastSessionID.Equals(String.Empty))
            {
                Dictionary<string, string> headers = new Dictionary<string, string>();
                headers.Add("Cookie", lastSessionID);
                www = new WWW(url, null, headers);
            }
            else
            {
                www = new WWW(url);
            }
        }
        return doLoad(www, dataPath, outputName, web, shouldInvokeListeners, downloadListener);
    }

    /// <summary>
    /// On a cache hit, the listener is called on the coroutine's first step.
    /// </summary>
    private static IEnumerator doLoad(String filePath, ConcurrentDictionary<String, Texture2D> sceneTextures, Action<Texture2D> listener)
    {
        listener(sceneTextures[filePath]);
        yield break;
    }

    /// <summary>
    /// Waits with no timeout. On success, a download is written to filePath first so the next load
    /// comes from disk. The cache is checked again because another load may have stored this path
    /// meanwhile, and that instance is then reused. The cache used belongs to the controller that
    /// is current at completion.
    /// </summary>
    private static IEnumerator doLoad(WWW www, String filePath, String outputName, bool web, bool shouldInvokeListeners, Action<Texture2D> listener)
    {
        while (!www.isDone)
        {
            yield return null;
        }
        if (shouldInvokeListeners)
        {
            if (www.error == null)
            {
                if (web)
                {
                    byte[] writeInData = www.bytes;
                    File.WriteAllBytes(filePath, writeInData);
                }
                if (web && www.responseHeaders != null && www.responseHeaders.ContainsKey("SET-COOKIE"))
                {
                    String sessionKey = www.responseHeaders["SET-COOKIE"];
                    lastSessionID = sessionKey;
                }
                ConcurrentDictionary<String, Texture2D> textures = LomSceneManager.getCurrentController().textures;
                if (textures.ContainsKey(filePath))
                {
                    listener(textures[filePath]);
                }
                else
                {
                    Texture2D texture = www.texture;
                    textures.TryAdd(filePath, texture);
                    listener(texture);
                }
            }
            else
            {
                // A disk file that fails to load is deleted so the next call downloads it again,
                // while a failed download only drops its entry. No listener is called in either
                // case.
                if (web == false)
                {
                    File.Delete(filePath);
                }
                else
                {
                    DOWNLOAD_LISTENERS.Remove(outputName);
                }
            }
        }
    }

    /// <summary>
    /// Sets each pixel to its grayscale value and keeps alpha; Apply uploads the result to the GPU.
    /// </summary>
    private static void makeBlackWhite(Texture2D texture)
    {
        Color[] c = texture.GetPixels();
        for (int i = 0; i < c.Length; i++)
        {
            float gray = c[i].grayscale;//获取灰度值
            c[i] = new Color(gray, gray, gray, c[i].a);
        }
        texture.SetPixels(c);
        texture.Apply();
    }
}
