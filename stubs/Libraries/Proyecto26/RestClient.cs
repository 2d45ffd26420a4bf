// Stand-in for Proyecto26 RestClient (the promise API): real HTTP over HttpClient; each promise settles on the
// player's main thread (EngineLoop.MainContext), and the request counts as I/O in flight until then. JSON goes
// through UnityEngine.JsonUtility, as in the real library; HTTP statuses of 400 and up reject with a RequestException.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RSG;
using UnityEngine;

namespace Proyecto26
{
    /// <summary>
    /// Only the GET, POST, PUT and DELETE promise forms exist here. The library also has Patch and
    /// Head, and callback overloads alongside these promise ones.
    /// </summary>
    public static class RestClient
    {
        private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false, UseCookies = false })
        {
            Timeout = System.Threading.Timeout.InfiniteTimeSpan
        };

        public static IPromise<ResponseHelper> Request(RequestHelper options)
        {
            var promise = new Promise<ResponseHelper>();
            Send(options, (error, response) =>
            {
                if (error != null) promise.Reject(error);
                else promise.Resolve(response);
            });
            return promise;
        }

        public static IPromise<ResponseHelper> Get(string url) => Get(new RequestHelper { Uri = url });
        public static IPromise<ResponseHelper> Get(RequestHelper options) => Request(With(options, "GET"));
        public static IPromise<T> Get<T>(string url) => Get<T>(new RequestHelper { Uri = url });
        public static IPromise<T> Get<T>(RequestHelper options) => Get(options).Then(r => JsonUtility.FromJson<T>(r.Text));
        public static IPromise<T[]> GetArray<T>(string url) => GetArray<T>(new RequestHelper { Uri = url });
        public static IPromise<T[]> GetArray<T>(RequestHelper options) => Get(options).Then(r => JsonUtility.FromJson<T[]>(r.Text) ?? Array.Empty<T>());

        public static IPromise<ResponseHelper> Post(string url, object body) => Post(new RequestHelper { Uri = url, Body = body });
        public static IPromise<ResponseHelper> Post(RequestHelper options) => Request(With(options, "POST"));
        public static IPromise<T> Post<T>(string url, object body) => Post<T>(new RequestHelper { Uri = url, Body = body });
        public static IPromise<T> Post<T>(RequestHelper options) => Post(options).Then(r => JsonUtility.FromJson<T>(r.Text));

        public static IPromise<ResponseHelper> Put(string url, object body) => Put(new RequestHelper { Uri = url, Body = body });
        public static IPromise<ResponseHelper> Put(RequestHelper options) => Request(With(options, "PUT"));
        public static IPromise<T> Put<T>(string url, object body) => Put<T>(new RequestHelper { Uri = url, Body = body });
        public static IPromise<T> Put<T>(RequestHelper options) => Put(options).Then(r => JsonUtility.FromJson<T>(r.Text));

        public static IPromise<ResponseHelper> Delete(string url) => Delete(new RequestHelper { Uri = url });
        public static IPromise<ResponseHelper> Delete(RequestHelper options) => Request(With(options, "DELETE"));

        private static RequestHelper With(RequestHelper options, string method)
        {
            options.Method = method;
            return options;
        }

        // Sends on a pool thread and posts the outcome to the main thread.
        private static void Send(RequestHelper options, Action<RequestException, ResponseHelper> callback)
        {
            EngineLoop.BeginIO();
            Task.Run(async () =>
            {
                RequestException error = null;
                ResponseHelper response = null;
                try { response = await SendAsync(options); }
                catch (Exception e)
                {
                    var message = options.IsAborted ? "Request aborted" : e is OperationCanceledException ? "Request timeout" : (e.InnerException ?? e).Message;
                    error = new RequestException(message, false, true, 0, null);
                }
                if (response != null && response.StatusCode >= 400 && !options.IgnoreHttpException)
                    error = new RequestException(response.Error, true, false, response.StatusCode, response.Text);
                if (options.EnableDebug) Debug.Log($"RestClient {options.Method} {options.Uri}: {(error != null ? error.Message : response.StatusCode.ToString())}");
                EngineLoop.MainContext.Post(_ => callback(error, error == null ? response : null), null);
                EngineLoop.EndIO();
            });
        }

        private static async Task<ResponseHelper> SendAsync(RequestHelper options)
        {
            using var request = new HttpRequestMessage(new HttpMethod(options.Method ?? "GET"), BuildUrl(options));
            byte[] body = options.BodyRaw
                ?? (options.BodyString != null ? Encoding.UTF8.GetBytes(options.BodyString)
                : options.Body != null ? Encoding.UTF8.GetBytes(JsonUtility.ToJson(options.Body)) : null);
            if (body != null)
            {
                request.Content = new ByteArrayContent(body);
                request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(options.ContentType ?? "application/json");
            }
            foreach (var h in options.Headers ?? new Dictionary<string, string>())
            {
                if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value))
                    request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }

            using var cts = CancellationTokenSource.CreateLinkedTokenSource(options.Cancellation.Token);
            if (options.Timeout.HasValue && options.Timeout.Value > 0) cts.CancelAfter(TimeSpan.FromSeconds(options.Timeout.Value));
            using var reply = await client.SendAsync(request, cts.Token).ConfigureAwait(false);
            var data = await reply.Content.ReadAsByteArrayAsync(cts.Token).ConfigureAwait(false);
            var headers = reply.Headers.Concat(reply.Content.Headers).ToDictionary(h => h.Key, h => string.Join(", ", h.Value));
            int code = (int)reply.StatusCode;
            string error = code >= 400 ? $"HTTP/{reply.Version.Major}.{reply.Version.Minor} {code} {reply.ReasonPhrase}" : null;
            return new ResponseHelper(code, data, headers, error);
        }

        private static string BuildUrl(RequestHelper options)
        {
            var url = options.Uri ?? "";
            if (options.Params == null || options.Params.Count == 0) return url;
            var query = string.Join("&", options.Params.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
            return url + (url.Contains("?") ? "&" : "?") + query;
        }
    }
}
