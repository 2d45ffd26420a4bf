// Stand-in for UniTask's awaiting of UnityWebRequestAsyncOperation, and UnityWebRequestException.
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace Cysharp.Threading.Tasks
{
    // Thrown when an awaited request ends with a connection, protocol or data processing error.
    public class UnityWebRequestException : Exception
    {
        public UnityWebRequest UnityWebRequest { get; }
        public string Error { get; }
        public string Text { get; }
        public long ResponseCode { get; }

        public UnityWebRequestException(UnityWebRequest unityWebRequest)
        {
            UnityWebRequest = unityWebRequest;
            Error = unityWebRequest.error;
            ResponseCode = unityWebRequest.responseCode;
            if (unityWebRequest.downloadHandler is DownloadHandlerBuffer buffer) Text = buffer.text;
        }

        public override string Message => string.IsNullOrEmpty(Text) ? Error : Error + Environment.NewLine + Text;
    }

    public static class UnityWebRequestAsyncExtensions
    {
        public static UniTask<UnityWebRequest> ToUniTask(this UnityWebRequestAsyncOperation asyncOperation, IProgress<float> progress = null,
            PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            // progress and timing are passed through to AsyncOperation.ToUniTask, which does not
            // use them.
            var done = ((AsyncOperation)asyncOperation).ToUniTask(progress, timing, cancellationToken).Inner;
            return new UniTask<UnityWebRequest>(done.ContinueWith(t =>
            {
                t.GetAwaiter().GetResult();
                var request = asyncOperation.webRequest;
                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError
                    || request.result == UnityWebRequest.Result.DataProcessingError)
                    throw new UnityWebRequestException(request);
                return request;
            }, TaskContinuationOptions.ExecuteSynchronously));
        }

        public static UniTask<UnityWebRequest>.Awaiter GetAwaiter(this UnityWebRequestAsyncOperation asyncOperation) => asyncOperation.ToUniTask().GetAwaiter();
    }
}
