// Stand-in for Proyecto26 RestClient's RequestHelper, ResponseHelper and RequestException (the options of a
// request, what came back, and why it failed).
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace Proyecto26
{
    public class RequestHelper
    {
        public string Uri { get; set; }
        public string Method { get; set; }
        // Sent as JSON through UnityEngine.JsonUtility (public and [SerializeField] fields), as the real library does.
        public object Body { get; set; }
        public string BodyString { get; set; }
        public byte[] BodyRaw { get; set; }
        public string ContentType { get; set; } = "application/json";
        // Seconds; null waits as long as it takes.
        public int? Timeout { get; set; }
        public bool IgnoreHttpException { get; set; }
        public bool EnableDebug { get; set; }
        public Dictionary<string, string> Headers { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> Params { get; set; } = new Dictionary<string, string>();

        internal readonly CancellationTokenSource Cancellation = new CancellationTokenSource();
        public bool IsAborted { get; private set; }
    }

    public class ResponseHelper
    {
        public ResponseHelper(long statusCode, byte[] data, Dictionary<string, string> headers, string error = null)
        {
            StatusCode = statusCode;
            Data = data ?? Array.Empty<byte>();
            Headers = headers ?? new Dictionary<string, string>();
            Error = error;
        }

        public long StatusCode { get; }
        public byte[] Data { get; }
        public string Text => Encoding.UTF8.GetString(Data);
        public string Error { get; }
        public Dictionary<string, string> Headers { get; }

        public override string ToString() => $"{{\"StatusCode\":{StatusCode},\"Text\":{Newtonsoft.Json.JsonConvert.SerializeObject(Text)},\"Error\":{Newtonsoft.Json.JsonConvert.SerializeObject(Error)}}}";
    }

    public class RequestException : Exception
    {
        public RequestException() { }
        public RequestException(string message) : base(message) { }

        public RequestException(string message, bool isHttpError, bool isNetworkError, long statusCode, string response) : base(message)
        {
            IsHttpError = isHttpError;
            IsNetworkError = isNetworkError;
            StatusCode = statusCode;
            Response = response;
        }

        public bool IsHttpError { get; }
        public bool IsNetworkError { get; }
        public long StatusCode { get; }
        // The body the server sent with the error.
        public string Response { get; }
    }
}
