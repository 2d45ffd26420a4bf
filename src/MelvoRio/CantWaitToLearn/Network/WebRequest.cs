/*
 * Wraps one Best.HTTP request with caching disabled and sorts its outcome into a ResultStateType.
 * Send awaits the response and swallows any exception, then classifies the request by its state. A
 * finished request with a success response is Success. A timeout, a SocketException or an
 * IOException is NetworkIssue. Anything else, including HTTP error statuses, is ErrorResponse.
 */
using System.IO;
using System.Net.Sockets;
using Best.HTTP;
using Cysharp.Threading.Tasks;

namespace MelvoRio.CantWaitToLearn.Network
{
	public class WebRequest
	{
		public HTTPRequest Request { get; }

		public ResultStateType ResultState { get; private set; } = ResultStateType.None;
		
		public bool IsSuccess => ResultState == ResultStateType.Success;

		public HTTPResponse Response => Request.Response;

		public HTTPRequestStates RequestState => Request.State;

		public System.Exception RequestException => Request.Exception;

		/// <summary>
		/// Gives 0 when no response arrived, such as after a timeout.
		/// </summary>
		public int ResultStatusCode => Response?.StatusCode ?? 0;

		public WebRequest(System.Uri uri, HTTPMethods method)
		{
			Request = new HTTPRequest(uri, method);

			Request.DownloadSettings.DisableCache = true;
		}

		public async UniTask<ResultStateType> Send()
		{
			try
			{
				await Request.GetHTTPResponseAsync();
			}
			catch
			{
				// ignored
			}

			// The check order matters: a request with a success response never counts as a network
			// issue.
			if (Request.State == HTTPRequestStates.Finished && Request.Response != null && Request.Response.IsSuccess)
			{
				ResultState = ResultStateType.Success;
			}
			else if (Request.State == HTTPRequestStates.ConnectionTimedOut || 
			         Request.Exception is SocketException || 
			         Request.Exception is IOException)
			{
				ResultState = ResultStateType.NetworkIssue;
			}
			else
			{
				ResultState = ResultStateType.ErrorResponse;
			}

			return ResultState;
		}

		public enum ResultStateType
		{
			/// <summary>
			/// State held until Send completes.
			/// </summary>
			None,
			Success,
			NetworkIssue,
			ErrorResponse
		}
	}
}
