// Stand-in for Unity's web layer: UnityEngine.Networking.UnityWebRequest (with UploadHandlerRaw and
// DownloadHandlerBuffer), WWW and WWWForm. Requests are real HTTP through System.Net.Http.HttpClient,
// run on a Task; the AsyncOperation (or WWW) a coroutine yields on is done once the response is in.
// Setting UNITY_URL_REWRITE = "fromPrefix=>toPrefix;fromPrefix2=>toPrefix2": before every request the
// first rule whose fromPrefix starts the URL replaces that prefix, so an outside address the game names
// (its Loggly endpoint, say) can be pointed at a replacement on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>What WWW and UnityWebRequest share: the URL rewrite and one HTTP exchange.</summary>
    internal static class WebTransport
    {
        private static readonly HttpClient Client = new HttpClient();

        internal sealed class Response
        {
            public long code;
            public string error;
            public bool networkError;
            public byte[] body = new byte[0];
        }

        internal static string Rewrite(string url)
        {
            string rules = Environment.GetEnvironmentVariable("UNITY_URL_REWRITE");
            if (string.IsNullOrEmpty(rules)) return url;
            foreach (string rule in rules.Split(';'))
            {
                int arrow = rule.IndexOf("=>", StringComparison.Ordinal);
                if (arrow <= 0) continue;
                string from = rule.Substring(0, arrow).Trim();
                if (url.StartsWith(from, StringComparison.Ordinal)) return rule.Substring(arrow + 2).Trim() + url.Substring(from.Length);
            }
            return url;
        }

        /// <summary>Never throws: a failed connection comes back as a network error.</summary>
        internal static Task<Response> Send(string method, string url, byte[] body, IEnumerable<KeyValuePair<string, string>> headers)
        {
            string target = Rewrite(url);
            return Task.Run(async () =>
            {
                Response r = new Response();
                try
                {
                    using HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(method), target);
                    if (body != null) msg.Content = new ByteArrayContent(body);
                    foreach (var h in headers ?? Enumerable.Empty<KeyValuePair<string, string>>())
                    {
                        if (msg.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
                        if (msg.Content == null) msg.Content = new ByteArrayContent(new byte[0]);
                        msg.Content.Headers.Remove(h.Key);
                        msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    using HttpResponseMessage resp = await Client.SendAsync(msg).ConfigureAwait(false);
                    r.code = (long)resp.StatusCode;
                    r.body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (r.code >= 400) r.error = "HTTP/1.1 " + r.code + " " + resp.ReasonPhrase;
                }
                catch (Exception e)
                {
                    r.networkError = true;
                    r.error = e is TaskCanceledException ? "Request timeout"
                        : FindSocketError(e) == SocketError.HostNotFound ? "Cannot resolve destination host"
                        : e is UriFormatException || e is InvalidOperationException || e is ArgumentException ? "Malformed URL"
                        : "Cannot connect to destination host";
                }
                return r;
            });
        }

        private static SocketError? FindSocketError(Exception e)
        {
            for (; e != null; e = e.InnerException) if (e is SocketException se) return se.SocketErrorCode;
            return null;
        }
    }

    /// <summary>Form fields sent as application/x-www-form-urlencoded.</summary>
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", _fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)))); }
        }

        internal Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }

    /// <summary>The old web call: POSTs at once; a coroutine yielding it waits until the response is in.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly Task<WebTransport.Response> _task;

        public WWW(string url, byte[] postData)
            : this(url, postData, new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        private WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            _task = WebTransport.Send("POST", url, postData, headers);
        }

        public bool isDone { get { return _task.IsCompleted; } }

        public override bool keepWaiting { get { return !isDone; } }

        /// <summary>Escapes for a URL query as a form does: space becomes '+', others %XX.</summary>
        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        internal byte[] _data;
        public string contentType { get; set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { _data = data; }
    }

    public class DownloadHandler
    {
        internal byte[] _data = new byte[0];
        public string text { get { return Encoding.UTF8.GetString(_data); } }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    /// <summary>The operation Send() returns: done when the HTTP exchange has finished.</summary>
    internal sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly Task _task;
        internal UnityWebRequestAsyncOperation(Task task) { _task = task; }
        public override bool isDone { get { return _task.IsCompleted; } }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbPOST = "POST";

        private readonly string _url, _method;
        private Task<WebTransport.Response> _task;

        public UnityWebRequest(string url, string method)
        {
            _url = url;
            _method = method;
        }

        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        /// <summary>Starts the request on a Task; yield the result in a coroutine to wait for it.</summary>
        public AsyncOperation Send()
        {
            if (_task != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its method and target can no longer be changed");
            List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
            byte[] body = uploadHandler?._data;
            if (uploadHandler != null) headers.Add(new KeyValuePair<string, string>("Content-Type", uploadHandler.contentType ?? "application/octet-stream"));
            DownloadHandler download = downloadHandler;
            _task = WebTransport.Send(_method, _url, body, headers).ContinueWith(t =>
            {
                if (download != null) download._data = t.Result.body;
                return t.Result;
            }, TaskContinuationOptions.ExecuteSynchronously);
            return new UnityWebRequestAsyncOperation(_task);
        }

        private WebTransport.Response Done { get { return _task != null && _task.IsCompleted ? _task.Result : null; } }

        public bool isNetworkError { get { return Done?.networkError ?? false; } }
        public bool isHttpError { get { WebTransport.Response r = Done; return r != null && !r.networkError && r.code >= 400; } }
        public string error { get { return Done?.error; } }

        public void Dispose() { }
    }
}
