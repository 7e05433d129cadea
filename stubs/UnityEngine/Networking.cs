// Stand-in for Unity's web requests (WWW): real HTTP requests, finished on a worker thread and seen by the frame loop
// when done.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal partial class HttpCall
    {
        static readonly HttpClient client = new HttpClient();
        volatile bool finished;
        public byte[] data = new byte[0];
        public string error;
        public long code;
        public bool networkError;
        public Dictionary<string, string> headers = new Dictionary<string, string>();
        public bool done { get { if (!finished) Pace(); return finished; } }

        public HttpCall(string url, HttpMethod method, byte[] body, Dictionary<string, string> requestHeaders, int timeoutSeconds)
        {
            Task.Run(async () =>
            {
                try
                {
                    var msg = new HttpRequestMessage(method, ToServer(url));
                    if (body != null) msg.Content = new ByteArrayContent(body);
                    if (requestHeaders != null)
                        foreach (var h in requestHeaders)
                            if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
                                msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value.Trim());
                    using (var cts = new System.Threading.CancellationTokenSource(timeoutSeconds > 0 ? TimeSpan.FromSeconds(timeoutSeconds) : System.Threading.Timeout.InfiniteTimeSpan))
                    using (HttpResponseMessage r = await client.SendAsync(msg, cts.Token))
                    {
                        code = (long)r.StatusCode;
                        data = await r.Content.ReadAsByteArrayAsync();
                        foreach (var h in r.Headers.Concat(r.Content.Headers)) headers[h.Key] = string.Join(",", h.Value);
                        if (!r.IsSuccessStatusCode) error = code + " " + r.ReasonPhrase;
                    }
                }
                catch (TaskCanceledException) { networkError = true; error = "Request timeout"; }
                catch (Exception e) { networkError = true; error = e.InnerException != null ? e.InnerException.Message : e.Message; }
                Finish();
            });
        }
    }

    public partial class WWW : CustomYieldInstruction, IDisposable
    {
        readonly HttpCall call;
        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            call = new HttpCall(url, postData == null ? HttpMethod.Get : HttpMethod.Post, postData, headers, 0);
        }
        public string url { get; private set; }
        public bool isDone { get { return call.done; } }
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get { return isDone ? call.error : null; } }
        public byte[] bytes { get { return isDone ? call.data : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Dictionary<string, string> responseHeaders { get { return call.headers; } }
        public override bool keepWaiting { get { return !isDone; } }
        public void Dispose() { }

        // Unity's escaping: spaces become '+'
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
    }
}

namespace UnityEngine.Networking
{
    public partial class DownloadHandler
    {
        internal HttpCall call;
        public byte[] data { get { return call == null || !call.done ? null : call.data; } }
        public string text { get { byte[] d = data; return d == null ? null : Encoding.UTF8.GetString(d); } }
    }

    public partial class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    /// <summary>Real HTTP requests; the operation finishes on the first frame after the response (or the timeout).</summary>
    public partial class UnityWebRequest : IDisposable
    {
        readonly HttpMethod method;
        readonly byte[] body;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        HttpCall call;

        public string url { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public bool isDone { get { return call != null && call.done; } }
        public bool isNetworkError { get { return isDone && call.networkError; } }
        public bool isHttpError { get { return isDone && !call.networkError && call.code >= 400; } }
        public long responseCode { get { return isDone ? call.code : 0; } }
        public string error { get { return isDone ? call.error : null; } }

        UnityWebRequest(string url, HttpMethod method, byte[] body)
        {
            this.url = url;
            this.method = method;
            this.body = body;
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, HttpMethod.Get, null); }
        public static UnityWebRequest Post(string uri, string postData)
        {
            var r = new UnityWebRequest(uri, HttpMethod.Post, Encoding.UTF8.GetBytes(postData ?? ""));
            r.headers["Content-Type"] = "application/x-www-form-urlencoded";
            return r;
        }
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            string form = string.Join("&", formFields.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value ?? "")));
            return Post(uri, form);
        }

        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            // Sending the same request a second time here just starts a fresh call. Unity throws
            // InvalidOperationException when a UnityWebRequest is sent twice.
            call = new HttpCall(url, method, body, headers, timeout);
            downloadHandler.call = call;
            Action poll = null;
            poll = () => { if (call.done) op.Finish(); else StandIn.Engine.Later(poll); };
            StandIn.Engine.Later(poll);
            return op;
        }
        public AsyncOperation Send() { return SendWebRequest(); }
        /// <summary>
        /// This is empty, so a request that is still running is not aborted. Unity's
        /// UnityWebRequest.Dispose aborts it.
        /// </summary>
        public void Dispose() { }
    }
}
