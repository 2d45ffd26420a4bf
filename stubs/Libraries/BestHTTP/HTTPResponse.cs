// Stand-in for Best.HTTP's HTTPResponse: status, message, headers, and the body (Data / DataAsText, or the
// DownloadStream it was streamed into).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Best.HTTP.Response;

namespace Best.HTTP
{
    public class HTTPResponse : IDisposable
    {
        private string text;

        internal HTTPResponse(HTTPRequest request, HttpResponseMessage reply)
        {
            Request = request;
            StatusCode = (int)reply.StatusCode;
            Message = reply.ReasonPhrase ?? "";
            HTTPVersion = reply.Version;
            Headers = reply.Headers.Concat(reply.Content.Headers)
                .ToDictionary(h => h.Key.ToLowerInvariant(), h => h.Value.ToList());
        }

        public HTTPRequest Request { get; }
        public Version HTTPVersion { get; }
        public int StatusCode { get; }
        public string Message { get; }
        public bool IsSuccess => (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304;
        public Dictionary<string, List<string>> Headers { get; }
        // The body, when it was not streamed to a DownloadStream.
        public byte[] Data { get; private set; }
        public DownloadContentStream DownloadStream { get; internal set; }

        public string DataAsText
        {
            get
            {
                if (Data == null) return null;
                return text ??= Encoding(GetFirstHeaderValue("content-type")).GetString(Data);
            }
        }

        internal void SetData(byte[] data) => Data = data;

        public List<string> GetHeaderValues(string name) => Headers.TryGetValue(name.ToLowerInvariant(), out var v) ? v : null;
        public string GetFirstHeaderValue(string name) => GetHeaderValues(name)?.FirstOrDefault();

        private static Encoding Encoding(string contentType)
        {
            var charset = contentType?.Split(';').Select(p => p.Trim())
                .FirstOrDefault(p => p.StartsWith("charset=", StringComparison.OrdinalIgnoreCase))?.Substring(8).Trim('"');
            try { return charset != null ? System.Text.Encoding.GetEncoding(charset) : System.Text.Encoding.UTF8; }
            catch (ArgumentException) { return System.Text.Encoding.UTF8; }
        }

        public void Dispose()
        {
            if (DownloadStream != null && !DownloadStream.IsDetached) DownloadStream.Dispose();
        }
    }
}
