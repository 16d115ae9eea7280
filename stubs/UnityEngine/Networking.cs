// Stand-in for the Unity engine's web requests (WWW, UnityWebRequest): real HTTP, sent to the back end whose
// loopback address the GAME_BACKEND variable names (e.g. http://127.0.0.1:5080). A request for https://HOST/PATH
// goes to that address with Host: HOST kept, so the server can tell the hosts apart. The reply is taken when the
// request is sent, so the simulated clock never outruns it. Without the variable, requests end as network errors.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? "" : Encoding.UTF8.GetString(data);
    }
    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler { public byte[] data { get; protected set; } }
    public class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { this.data = data; } }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string BackendVariable = "GAME_BACKEND";
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(30) };
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string url, method = "GET";
        public DownloadHandler downloadHandler;
        public UploadHandler uploadHandler;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public bool isDone { get; private set; }

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url) { downloadHandler = new DownloadHandlerBuffer() };
        public static UnityWebRequest Put(string url, string body) => Put(url, Encoding.UTF8.GetBytes(body));
        public static UnityWebRequest Put(string url, byte[] body) =>
            new UnityWebRequest(url, "PUT") { downloadHandler = new DownloadHandlerBuffer(), uploadHandler = new UploadHandlerRaw(body) };
        /// <summary>
        /// The string is sent as raw UTF-8 with no Content-Type in this stub, unlike Unity, whose
        /// string Post URL-encodes the body as application/x-www-form-urlencoded.
        /// </summary>
        public static UnityWebRequest Post(string url, string body) =>
            new UnityWebRequest(url, "POST") { downloadHandler = new DownloadHandlerBuffer(), uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body)) };
        /// <summary>
        /// Uri.EscapeDataString writes a space as %20 here, unlike Unity's EscapeURL, which writes
        /// it as +.
        /// </summary>
        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "");

        public void SetRequestHeader(string name, string value) { headers[name] = value; }
        public string GetResponseHeader(string name) => responseHeaders.TryGetValue(name, out var v) ? v : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var r = Send(url, method, headers, uploadHandler?.data, null);
            responseCode = r.code; error = r.error; isNetworkError = r.networkError; responseHeaders = r.headers;
            if (downloadHandler == null) downloadHandler = new DownloadHandlerBuffer();
            downloadHandler.data = r.body;
            isDone = true;
            return new UnityWebRequestAsyncOperation { webRequest = this };
        }
        public UnityWebRequestAsyncOperation Send() => SendWebRequest();
        /// <summary>
        /// Dispose does nothing here, whereas Unity releases the request's native resources in it.
        /// </summary>
        public void Dispose() { }

        internal struct Reply { public long code; public string error; public bool networkError; public byte[] body; public Dictionary<string, string> headers; }

        internal static Reply Send(string url, string method, Dictionary<string, string> headers, byte[] body, HttpContent content)
        {
            var reply = new Reply { body = new byte[0], headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) };
            string backend = Environment.GetEnvironmentVariable(BackendVariable);
            if (string.IsNullOrEmpty(backend) || !Uri.TryCreate(url, UriKind.Absolute, out Uri original))
            {
                reply.networkError = true; reply.error = "Cannot resolve destination host";
                return reply;
            }
            try
            {
                var target = new Uri(new Uri(backend), original.PathAndQuery);
                var msg = new HttpRequestMessage(new HttpMethod(method), target);
                msg.Headers.Host = original.Host;
                if (content != null) msg.Content = content;
                else if (body != null) msg.Content = new ByteArrayContent(body);
                foreach (var h in headers)
                {
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        if (msg.Content == null) msg.Content = new ByteArrayContent(new byte[0]);
                        msg.Content.Headers.Remove("Content-Type");
                        msg.Content.Headers.TryAddWithoutValidation("Content-Type", h.Value);
                    }
                    else msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using var resp = client.Send(msg);
                reply.code = (long)resp.StatusCode;
                reply.body = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                foreach (var h in resp.Headers.Concat(resp.Content.Headers)) reply.headers[h.Key] = string.Join(", ", h.Value);
                if (reply.code >= 400) reply.error = "HTTP/1.1 " + reply.code + " " + resp.ReasonPhrase;
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is System.Threading.Tasks.TaskCanceledException)
            {
                reply.networkError = true; reply.error = ex.Message;
            }
            return reply;
        }
    }

}

namespace UnityEngine
{
    using UnityEngine.Networking;

    public class WWWForm
    {
        internal readonly MultipartFormDataContent content = new MultipartFormDataContent();
        public void AddField(string name, string value) => content.Add(new StringContent(value ?? ""), name);
        public void AddField(string name, int value) => AddField(name, value.ToString());
        /// <summary>
        /// mimeType is ignored, so the part carries no Content-Type in this stub, unlike Unity,
        /// which sends the given type with the file data.
        /// </summary>
        public void AddBinaryData(string name, byte[] data, string fileName, string mimeType) =>
            content.Add(new ByteArrayContent(data), name, fileName);
        public byte[] data => content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = content.Headers.ContentType.ToString() };
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest.Reply reply;
        public WWW(string url) { this.url = url; reply = UnityWebRequest.Send(url, "GET", new Dictionary<string, string>(), null, null); }
        public WWW(string url, WWWForm form) { this.url = url; reply = UnityWebRequest.Send(url, "POST", new Dictionary<string, string>(), null, form.content); }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) { this.url = url; reply = UnityWebRequest.Send(url, "POST", headers, postData, null); }
        public string url { get; }
        public override bool keepWaiting => false;
        public bool isDone => true;
        public string text => Encoding.UTF8.GetString(reply.body);
        public byte[] bytes => reply.body;
        public string error => reply.error;
        public void Dispose() { }
    }
}
