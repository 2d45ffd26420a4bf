// Stand-in for UnityEngine.Networking (UnityWebRequest, its download/upload handlers and async operation):
// real HTTP through HttpClient. The request runs off the main thread; its result is applied, and its
// operation completed, on the main thread (EngineLoop.MainContext), as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public abstract class DownloadHandler : IDisposable
    {
        private byte[] body = Array.Empty<byte>();
        public bool isDone { get; internal set; }
        public string error { get; internal set; }
        public virtual byte[] data => body;
        public virtual string text => Encoding.UTF8.GetString(data ?? Array.Empty<byte>());
        public virtual void Dispose() { }

        // Called off the main thread with the whole body (file handlers write it there).
        internal virtual void ReceiveOffMainThread(byte[] bytes) { }
        // Called on the main thread when the request completes.
        internal virtual void Receive(byte[] bytes) { body = bytes ?? Array.Empty<byte>(); isDone = true; }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data ?? Array.Empty<byte>(); contentType = "application/octet-stream"; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbCREATE = "CREATE", kHttpVerbDELETE = "DELETE";

        private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler
        {
            UseProxy = false,
            AllowAutoRedirect = true,
            AutomaticDecompression = DecompressionMethods.All,
        }) { Timeout = Timeout.InfiniteTimeSpan };

        private readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, string> responseHeaders;
        private CancellationTokenSource abort;
        private bool sent;

        public UnityWebRequest() { method = kHttpVerbGET; }
        public UnityWebRequest(string url) : this() { this.url = url; }
        public UnityWebRequest(Uri uri) : this(uri.AbsoluteUri) { }
        public UnityWebRequest(string url, string method) : this(url) { this.method = method; }
        public UnityWebRequest(Uri uri, string method) : this(uri.AbsoluteUri, method) { }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }
        public UnityWebRequest(Uri uri, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(uri.AbsoluteUri, method, downloadHandler, uploadHandler) { }

        public string url { get; set; }
        public Uri uri { get => new Uri(url); set => url = value.AbsoluteUri; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        // Seconds; 0 means no timeout.
        public int timeout { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;

        public bool isDone { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        /// <summary>
        /// This stub sets these two counts only when the request finishes, while Unity updates
        /// downloadedBytes and uploadedBytes as the transfer progresses.
        /// </summary>
        public ulong downloadedBytes { get; private set; }
        public ulong uploadedBytes { get; private set; }

        public void SetRequestHeader(string name, string value)
        {
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot modify headers");
            requestHeaders[name] = value;
        }

        // --- constructors of common requests ---

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Get(Uri uri) => Get(uri.AbsoluteUri);
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);
        public static UnityWebRequest Delete(Uri uri) => Delete(uri.AbsoluteUri);

        public static UnityWebRequest Put(string uri, byte[] bodyData) =>
            new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));
        public static UnityWebRequest Put(Uri uri, string bodyData) => Put(uri.AbsoluteUri, bodyData);
        public static UnityWebRequest Put(Uri uri, byte[] bodyData) => Put(uri.AbsoluteUri, bodyData);

        // The string is sent URL-encoded as a form body, as Unity does.
        public static UnityWebRequest Post(string uri, string postData) =>
            Post(uri, Encoding.UTF8.GetBytes(EscapeURL(postData ?? "")), "application/x-www-form-urlencoded");

        public static UnityWebRequest Post(string uri, string postData, string contentType) =>
            Post(uri, Encoding.UTF8.GetBytes(postData ?? ""), contentType);

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields) =>
            Post(uri, Encoding.UTF8.GetBytes(string.Join("&", formFields.Select(kv => EscapeURL(kv.Key) + "=" + EscapeURL(kv.Value)))), "application/x-www-form-urlencoded");

        public static UnityWebRequest Post(Uri uri, string postData) => Post(uri.AbsoluteUri, postData);
        public static UnityWebRequest Post(Uri uri, string postData, string contentType) => Post(uri.AbsoluteUri, postData, contentType);

        private static UnityWebRequest Post(string uri, byte[] body, string contentType) =>
            new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(body) { contentType = contentType });

        public static string EscapeURL(string s) => s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+");

        // --- sending ---

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent");
            sent = true;
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            abort = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            var token = abort.Token;
            var message = BuildMessage(out var buildError);
            var download = downloadHandler;
            EngineLoop.BeginIO();
            Task.Run(async () =>
            {
                Outcome o;
                if (message == null) o = new Outcome { Result = Result.ConnectionError, Error = buildError };
                else o = await Run(message, download, token);
                EngineLoop.MainContext.Post(_ =>
                {
                    try { Finish(o); op.Complete(); }
                    finally { EngineLoop.EndIO(); }
                }, null);
            });
            return op;
        }

        [Obsolete("Use SendWebRequest")] public UnityWebRequestAsyncOperation Send() => SendWebRequest();


        private sealed class Outcome
        {
            public Result Result;
            public string Error;
            public long Code;
            public byte[] Body;
            public Dictionary<string, string> Headers;
            public ulong Uploaded;
        }

        private HttpRequestMessage BuildMessage(out string buildError)
        {
            buildError = null;
            if (!Uri.TryCreate(url, UriKind.Absolute, out var target) || (target.Scheme != "http" && target.Scheme != "https" && target.Scheme != "file"))
            {
                buildError = "Cannot resolve destination host";
                return null;
            }
            var m = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), target);
            if (uploadHandler?.data != null)
            {
                m.Content = new ByteArrayContent(uploadHandler.data);
                if (!string.IsNullOrEmpty(uploadHandler.contentType)) m.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
            }
            foreach (var h in requestHeaders)
            {
                if (m.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
                m.Content ??= new ByteArrayContent(Array.Empty<byte>());
                m.Content.Headers.Remove(h.Key);
                m.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            return m;
        }

        private async Task<Outcome> Run(HttpRequestMessage message, DownloadHandler download, CancellationToken token)
        {
            var o = new Outcome { Uploaded = (ulong)(uploadHandler?.data?.Length ?? 0) };
            try
            {
                if (message.RequestUri.IsFile)
                {
                    o.Body = await File.ReadAllBytesAsync(message.RequestUri.LocalPath, token);
                    o.Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    o.Result = Result.Success;
                }
                else
                {
                    using var response = await client.SendAsync(message, HttpCompletionOption.ResponseContentRead, token);
                    o.Code = (long)response.StatusCode;
                    o.Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var h in response.Headers.Concat(response.Content.Headers)) o.Headers[h.Key] = string.Join(", ", h.Value);
                    o.Body = await response.Content.ReadAsByteArrayAsync(token);
                    o.Result = o.Code >= 400 ? Result.ProtocolError : Result.Success;
                    if (o.Result == Result.ProtocolError) o.Error = $"HTTP/1.1 {o.Code} {response.ReasonPhrase}";
                }
                if (download != null && o.Body != null)
                {
                    try { download.ReceiveOffMainThread(o.Body); }
                    catch (Exception e) { o.Result = Result.DataProcessingError; o.Error = e.Message; }
                }
            }
            catch (OperationCanceledException)
            {
                o.Result = Result.ConnectionError;
                o.Error = "Request timeout";
            }
            catch (HttpRequestException e)
            {
                o.Result = Result.ConnectionError;
                o.Error = e.InnerException is System.Net.Sockets.SocketException s && s.SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound
                    ? "Cannot resolve destination host" : "Cannot connect to destination host";
            }
            catch (Exception e)
            {
                o.Result = Result.ConnectionError;
                o.Error = e.Message;
            }
            finally { message.Dispose(); }
            return o;
        }

        private void Finish(Outcome o)
        {
            responseCode = o.Code;
            responseHeaders = o.Headers;
            uploadedBytes = o.Uploaded;
            downloadedBytes = (ulong)(o.Body?.Length ?? 0);
            if (o.Body != null && downloadHandler != null && o.Result != Result.ConnectionError) downloadHandler.Receive(o.Body);
            if (downloadHandler != null && o.Result == Result.DataProcessingError) downloadHandler.error = o.Error;
            error = o.Error;
            result = o.Result;
            isDone = true;
        }

        public void Dispose()
        {
            abort?.Dispose();
            abort = null;
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
        }
    }
}
