// Stand-in for the Proyecto26 RestClient package: REST calls through the engine's
// UnityWebRequest, run as a coroutine on the main-thread dispatcher, answered by RSG promises;
// typed calls (de)serialize JSON with Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using RSG;
using UnityEngine.Networking;

namespace Proyecto26
{
    public class RequestHelper
    {
        public string Uri;
        public string Method = "GET";
        /// <summary>Sent as JSON unless BodyString is set.</summary>
        public object Body;
        public string BodyString;
        public Dictionary<string, string> Headers = new Dictionary<string, string>();
        /// <summary>Seconds.</summary>
        public int? Timeout;
    }

    public class ResponseHelper
    {
        public ResponseHelper(UnityWebRequest request) { Request = request; }

        public UnityWebRequest Request { get; }
        public long StatusCode => Request.responseCode;
        public byte[] Data => Request.downloadHandler.data;
        public string Text => Request.downloadHandler.text;
        public string Error => Request.error;
        public Dictionary<string, string> Headers => Request.GetResponseHeaders();
    }

    public class RequestException : Exception
    {
        public RequestException(ResponseHelper response) : base(response.Error)
        {
            Response = response;
        }

        public ResponseHelper Response { get; }
        public bool IsHttpError => Response.Request.isHttpError;
        public bool IsNetworkError => Response.Request.isNetworkError;
        public long StatusCode => Response.StatusCode;
        public string ServerMessage => Response.Text;
    }

    public static class RestClient
    {
        /// <summary>Resolves with the response, or rejects with a RequestException on a network or HTTP error.</summary>
        public static IPromise<ResponseHelper> Request(RequestHelper options)
        {
            Promise<ResponseHelper> promise = new Promise<ResponseHelper>();
            UnityMainThreadDispatcher.Instance().StartCoroutine(Send(options, promise));
            return promise;
        }

        static IEnumerator Send(RequestHelper options, Promise<ResponseHelper> promise)
        {
            string body = options.BodyString ?? (options.Body == null ? null : JsonConvert.SerializeObject(options.Body));
            using UnityWebRequest request = new UnityWebRequest(options.Uri, options.Method);
            if (body != null)
            {
                request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body)) { contentType = "application/json" };
            }
            foreach (KeyValuePair<string, string> header in options.Headers)
            {
                request.SetRequestHeader(header.Key, header.Value);
            }
            request.timeout = options.Timeout ?? 0;
            yield return request.SendWebRequest();
            ResponseHelper response = new ResponseHelper(request);
            if (request.isNetworkError || request.isHttpError) promise.Reject(new RequestException(response));
            else promise.Resolve(response);
        }

        public static IPromise<ResponseHelper> Get(string url) => Request(new RequestHelper { Uri = url });

        public static IPromise<T> Get<T>(string url) => Get(url).Transform(r => JsonConvert.DeserializeObject<T>(r.Text));

        public static IPromise<ResponseHelper> Post(string url, object body) =>
            Request(new RequestHelper { Uri = url, Method = "POST", Body = body });

        public static IPromise<T> Post<T>(string url, object body) =>
            Post(url, body).Transform(r => JsonConvert.DeserializeObject<T>(r.Text));
    }
}
