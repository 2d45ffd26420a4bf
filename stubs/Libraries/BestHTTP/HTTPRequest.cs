// Stand-in for Best.HTTP (v3): HTTPRequest sends for real over HttpClient on a pool thread; its callbacks
// (OnDownloadStarted, OnDownloadProgress, the finished callback) run on the player's main thread
// (EngineLoop.MainContext), and the request counts as I/O in flight until its end is posted. With a
// DownloadStreamFactory or OnDownloadStarted the body goes to a DownloadContentStream as it arrives;
// otherwise it is kept in HTTPResponse.Data.
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Best.HTTP.Request.Settings;
using Best.HTTP.Response;
using Best.HTTP.Shared.PlatformSupport.Memory;
using UnityEngine;

namespace Best.HTTP
{
    public enum HTTPMethods : byte { Get, Head, Post, Put, Delete, Patch, Merge, Options, Connect, Query }

    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest req, HTTPResponse resp);
    public delegate void OnProgressDelegate(HTTPRequest req, long progress, long length);
    public delegate void OnDownloadStartedDelegate(HTTPRequest req, HTTPResponse resp, DownloadContentStream stream);

    public sealed class HTTPRequest : IEnumerator
    {
        /// <summary>
        /// Every request here goes out directly, and cookies are neither kept nor sent. Best.HTTP
        /// can route requests through a proxy and keeps cookies between requests. The connect limit
        /// is also fixed at 20 seconds for every request here, where Best.HTTP takes it from each
        /// request's own TimeoutSettings.
        /// </summary>
        private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler
        {
            UseProxy = false,
            UseCookies = false,
            ConnectTimeout = TimeSpan.FromSeconds(20),
        })
        { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        private CancellationTokenSource abort;
        private readonly TaskCompletionSource<bool> completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        public HTTPRequest(string url) : this(new Uri(url), HTTPMethods.Get, null) { }
        public HTTPRequest(string url, HTTPMethods methodType) : this(new Uri(url), methodType, null) { }
        public HTTPRequest(string url, OnRequestFinishedDelegate callback) : this(new Uri(url), HTTPMethods.Get, callback) { }
        public HTTPRequest(string url, HTTPMethods methodType, OnRequestFinishedDelegate callback) : this(new Uri(url), methodType, callback) { }
        public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, null) { }
        public HTTPRequest(Uri uri, HTTPMethods methodType) : this(uri, methodType, null) { }
        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            Callback = callback;
        }

        public Uri Uri { get; set; }
        public Uri CurrentUri { get; private set; }
        public HTTPMethods MethodType { get; set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public HTTPRequestStates State { get; private set; } = HTTPRequestStates.Initial;
        public HTTPResponse Response { get; private set; }
        public Exception Exception { get; private set; }
        public DownloadSettings DownloadSettings { get; set; } = new DownloadSettings();
        public TimeoutSettings TimeoutSettings { get; set; } = new TimeoutSettings();

        internal Task Completion => completion.Task;

        public HTTPRequest Send()
        {
            if (State != HTTPRequestStates.Initial) return this;
            State = HTTPRequestStates.Processing;
            CurrentUri = Uri;
            abort = new CancellationTokenSource();
            EngineLoop.BeginIO();
            Task.Run(Run);
            return this;
        }

        // Stops the request; its callback still runs, with State Aborted.
        public void Abort()
        {
            if (State >= HTTPRequestStates.Finished) return;
            if (State == HTTPRequestStates.Initial) { Finish(HTTPRequestStates.Aborted, null, null); return; }
            State = HTTPRequestStates.Aborted;
            abort.Cancel();
        }

        // IEnumerator, so that a coroutine can `yield return request` until it ends.
        public object Current => null;
        public bool MoveNext() => State < HTTPRequestStates.Finished;
        public void Reset() => throw new NotSupportedException();

        private async Task Run()
        {
            HTTPResponse response = null;
            DownloadContentStream stream = null;
            var state = HTTPRequestStates.Finished;
            Exception error = null;
            using var timeout = new CancellationTokenSource();
            using var token = CancellationTokenSource.CreateLinkedTokenSource(abort.Token, timeout.Token);
            if (TimeoutSettings.Timeout > TimeSpan.Zero) timeout.CancelAfter(TimeoutSettings.Timeout);
            try
            {
                using var message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri);
                using var reply = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token.Token).ConfigureAwait(false);
                if (reply.RequestMessage?.RequestUri != null) CurrentUri = reply.RequestMessage.RequestUri;
                response = new HTTPResponse(this, reply);
                long length = reply.Content.Headers.ContentLength ?? -1;
                var settings = DownloadSettings;
                bool streaming = settings.DownloadStreamFactory != null || settings.OnDownloadStarted != null;
                if (streaming)
                {
                    stream = settings.DownloadStreamFactory?.Invoke(this, response, null)
                             ?? new DownloadContentStream(response, settings.ContentStreamMaxBuffered, null);
                    response.DownloadStream = stream;
                    var started = stream;
                    Post(() => settings.OnDownloadStarted?.Invoke(this, response, started));
                }

                using var body = await reply.Content.ReadAsStreamAsync(token.Token).ConfigureAwait(false);
                var memory = streaming ? null : new MemoryStream();
                long downloaded = 0;
                long lastReport = Environment.TickCount64;
                while (true)
                {
                    var buffer = BufferPool.Get(64 * 1024, true);
                    int n = await body.ReadAsync(buffer, 0, buffer.Length, token.Token).ConfigureAwait(false);
                    if (n == 0) { BufferPool.Release(buffer); break; }
                    downloaded += n;
                    if (streaming) stream.Write(new BufferSegment(buffer, 0, n), token.Token);
                    else { memory.Write(buffer, 0, n); BufferPool.Release(buffer); }
                    if (settings.OnDownloadProgress != null && Environment.TickCount64 - lastReport >= 100)
                    {
                        lastReport = Environment.TickCount64;
                        long progress = downloaded;
                        Post(() => settings.OnDownloadProgress?.Invoke(this, progress, length));
                    }
                }
                if (settings.OnDownloadProgress != null) Post(() => settings.OnDownloadProgress?.Invoke(this, downloaded, length));
                if (memory != null) response.SetData(memory.ToArray());
                stream?.CompleteAdding(null);
            }
            catch (Exception e)
            {
                if (abort.IsCancellationRequested) state = HTTPRequestStates.Aborted;
                else if (timeout.IsCancellationRequested) state = HTTPRequestStates.TimedOut;
                else if (e is OperationCanceledException || e is TimeoutException) state = HTTPRequestStates.ConnectionTimedOut;
                else
                {
                    state = HTTPRequestStates.Error;
                    // Best.HTTP reports what the connection threw (SocketException, IOException), not HttpClient's wrapper.
                    error = e is HttpRequestException && (e.InnerException is SocketException || e.InnerException is IOException) ? e.InnerException : e;
                }
                if (state != HTTPRequestStates.Error) error = null;
                stream?.CompleteAdding(e);
                response = null;
            }
            var final = state;
            Post(() => Finish(final, response, error));
            EngineLoop.EndIO();
        }

        private void Finish(HTTPRequestStates state, HTTPResponse response, Exception error)
        {
            State = state;
            Response = response;
            Exception = error;
            try { Callback?.Invoke(this, response); }
            finally { completion.TrySetResult(true); }
        }

        private static void Post(Action action) => EngineLoop.MainContext.Post(_ => action(), null);

        public override string ToString() => $"[HTTPRequest {MethodType} {CurrentUri ?? Uri} {State}]";
    }

    public sealed class AsyncHTTPException : Exception
    {
        public AsyncHTTPException(string message) : base(message) { }
        public AsyncHTTPException(string message, Exception inner) : base(message, inner) { }
        public AsyncHTTPException(int statusCode, string message, string content) : base(message)
        {
            StatusCode = statusCode;
            Content = content;
        }

        public int StatusCode { get; }
        public string Content { get; }
    }

    public static class HTTPRequestAsyncExtensions
    {
        // Sends the request (if not sent yet) and gives its response once it has finished, whatever the status
        // code; an error, abort or timeout throws an AsyncHTTPException.
        public static async Task<HTTPResponse> GetHTTPResponseAsync(this HTTPRequest request, CancellationToken token = default)
        {
            using (token.Register(request.Abort))
            {
                request.Send();
                await request.Completion;
            }
            switch (request.State)
            {
                case HTTPRequestStates.Finished: return request.Response;
                case HTTPRequestStates.Error: throw new AsyncHTTPException(request.Exception?.Message ?? "Request finished with error!", request.Exception);
                case HTTPRequestStates.Aborted: throw new AsyncHTTPException("Request aborted!");
                case HTTPRequestStates.ConnectionTimedOut: throw new AsyncHTTPException("Connection timed out!");
                case HTTPRequestStates.TimedOut: throw new AsyncHTTPException("Processing the request timed out!");
                default: throw new AsyncHTTPException("Request finished in state " + request.State);
            }
        }
    }
}

namespace Best.HTTP.Request.Settings
{
    public class DownloadSettings
    {
        // Bytes a download stream may hold before the download waits for its consumer.
        public long ContentStreamMaxBuffered { get; set; } = 10 * 1024 * 1024;
        /// <summary>
        /// Nothing in this stub reads this flag, because the stub keeps no cache. In Best.HTTP it
        /// stops the request from using the library's local HTTP cache.
        /// </summary>
        public bool DisableCache { get; set; }
        public OnProgressDelegate OnDownloadProgress { get; set; }
        public OnDownloadStartedDelegate OnDownloadStarted { get; set; }
        public Func<HTTPRequest, HTTPResponse, IDownloadContentBufferAvailable, DownloadContentStream> DownloadStreamFactory { get; set; }
    }

    public class TimeoutSettings
    {
        // The whole request's time limit.
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
    }
}
