using System.Collections.Generic;
using _UkraineMath.Scripts.ThirdPartyServices.RestSharpHttpClient.Types;
using Cysharp.Threading.Tasks;
using RestSharp;

namespace _UkraineMath.Scripts.ThirdPartyServices.RestSharpHttpClient
{
    /// <summary>
    /// HTTP client for the game's server; typed calls read the body as ApiResponse, raw calls give
    /// the response itself.
    /// </summary>
    public interface IHttpClient
    {
        void SetAuthToken(string token);
        void ResetAuthToken();
        UniTask<ApiResponse<T>> GetAsync<T>(string endpoint, Dictionary<string, string> parameters = null);
        UniTask<ApiResponse<T>> PostAsync<T>(string endpoint, object body);
        UniTask<RestResponse> PostAsync(string endpoint, object body);
        UniTask<RestResponse> DeleteAsync(string endpoint, Dictionary<string, string> parameters = null);
    }
}
