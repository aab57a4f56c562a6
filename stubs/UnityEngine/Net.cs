// Stand-in for the Unity engine: WWW, WWWForm and UnityWebRequest over real HTTP (HttpClient).
// As on an offline device only loopback hosts answer; any other host fails at once. Cookies are
// left to the game (it reads SET-COOKIE and sends its own Cookie header). Response headers are
// upper-cased, with the status line under "STATUS".
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>What one request brought back: filled off the main thread, read once its task is done.</summary>
    internal class HttpResult
    {
        public long code;
        public byte[] data;
        public string error;
        public bool networkError;
        public Dictionary<string, string> headers = new Dictionary<string, string>();
    }

    internal static class HttpCore
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false })
        {
            Timeout = Timeout.InfiniteTimeSpan
        };

        /// <summary>Starts the request; a non-loopback url fails at once, a file url reads the file.</summary>
        public static Task<HttpResult> Send(string url, string method, byte[] body, string contentType,
            IDictionary<string, string> headers, int timeoutSeconds, CancellationToken cancel)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || !(uri.IsFile || uri.IsLoopback))
                return Task.FromResult(new HttpResult { error = "Cannot resolve destination host", networkError = true });
            if (uri.IsFile)
                return Task.Run(() => File.Exists(uri.LocalPath)
                    ? new HttpResult { data = File.ReadAllBytes(uri.LocalPath) }
                    : new HttpResult { error = "Couldn't open file " + uri.LocalPath, networkError = true });
            return SendHttp(uri, method, body, contentType, headers, timeoutSeconds, cancel);
        }

        static async Task<HttpResult> SendHttp(Uri uri, string method, byte[] body, string contentType,
            IDictionary<string, string> headers, int timeoutSeconds, CancellationToken cancel)
        {
            HttpResult result = new HttpResult();
            using CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(cancel);
            if (timeoutSeconds > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
            try
            {
                using HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), uri);
                if (body != null)
                {
                    request.Content = new ByteArrayContent(body);
                    if (contentType != null) request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
                if (headers != null)
                    foreach (KeyValuePair<string, string> h in headers)
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                        {
                            request.Content.Headers.Remove(h.Key);
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                using HttpResponseMessage response = await client.SendAsync(request, cts.Token).ConfigureAwait(false);
                result.data = await response.Content.ReadAsByteArrayAsync(cts.Token).ConfigureAwait(false);
                result.code = (int)response.StatusCode;
                result.headers["STATUS"] = "HTTP/" + response.Version.Major + "." + response.Version.Minor + " " + result.code + " " + response.ReasonPhrase;
                foreach (var h in response.Headers) result.headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                foreach (var h in response.Content.Headers) result.headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                if (result.code >= 400) result.error = result.code + " " + response.ReasonPhrase;
            }
            catch (OperationCanceledException)
            {
                result.error = cancel.IsCancellationRequested ? "Request aborted" : "Request timeout";
                result.networkError = true;
            }
            catch (Exception e)
            {
                result.error = e.InnerException is SocketException ? "Cannot connect to destination host" : e.Message;
                result.networkError = true;
            }
            return result;
        }

        /// <summary>Unity's url escaping: space as '+', unsafe and non-ASCII bytes as %xx.</summary>
        public static string Escape(string s, Encoding e)
        {
            const string forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
            StringBuilder sb = new StringBuilder();
            foreach (byte b in e.GetBytes(s))
            {
                if (b == ' ') sb.Append('+');
                else if (b < 32 || b > 126 || forbidden.IndexOf((char)b) >= 0) sb.Append('%').Append(b.ToString("x2"));
                else sb.Append((char)b);
            }
            return sb.ToString();
        }

        public static string Text(byte[] data)
        {
            if (data == null) return "";
            int bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(data, bom, data.Length - bom);
        }
    }

    /// <summary>A request started at construction; GET without post data, POST with it.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly Task<HttpResult> task;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            task = HttpCore.Send(url, postData == null ? "GET" : "POST", postData,
                "application/x-www-form-urlencoded", headers, 0, cancel.Token);
        }

        HttpResult Result => task.IsCompleted ? task.Result : null;

        public bool isDone => task.IsCompleted;

        public override bool keepWaiting => !isDone;

        public string error => Result?.error;

        public byte[] bytes => Result?.data ?? new byte[0];

        public string text => HttpCore.Text(Result?.data);

        public Dictionary<string, string> responseHeaders =>
            Result != null ? new Dictionary<string, string>(Result.headers) : new Dictionary<string, string>();

        /// <summary>A new texture decoded from the body on each read, as in Unity.</summary>
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        public void Dispose() => cancel.Cancel();

        public static string EscapeURL(string s, Encoding e) => HttpCore.Escape(s, e);
    }

    /// <summary>Form fields sent url-encoded.</summary>
    public class WWWForm
    {
        readonly List<string> fields = new List<string>();

        public void AddField(string fieldName, string value) =>
            fields.Add(HttpCore.Escape(fieldName, Encoding.UTF8) + "=" + HttpCore.Escape(value, Encoding.UTF8));

        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields));
    }
}

// The game names UnityEngine.Networking in `using` lines only and calls nothing in it: this marker
// makes the namespace exist.
namespace UnityEngine.Networking
{
    internal static class Marker { }
}
