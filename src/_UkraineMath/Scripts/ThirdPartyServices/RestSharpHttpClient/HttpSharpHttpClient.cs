/*
 * Wraps a RestSharp client bound to one base URL behind IHttpClient. Every request goes through
 * CreateRequest, which attaches the stored Bearer token, the given parameters and a JSON body. The
 * verb helpers then pass the request to one of two ExecuteRequestAsync overloads. The generic
 * overloads return the response deserialized into an ApiResponse<T> envelope, and the non-generic
 * ones return the raw RestResponse. The token is read when each request is built, so SetAuthToken
 * and ResetAuthToken affect only requests created after the call.
 */
using System.Collections.Generic;
using System.Net;
using _UkraineMath.Scripts.ThirdPartyServices.RestSharpHttpClient.Types;
using Cysharp.Threading.Tasks;
using RestSharp;

namespace _UkraineMath.Scripts.ThirdPartyServices.RestSharpHttpClient
{
    public class HttpSharpHttpClient : IHttpClient
    {
        private RestClient _client;
        /// <summary>
        /// Null or empty means requests are built with no Authorization header.
        /// </summary>
        private string _authToken;

        /// <summary>
        /// Инициализация HTTP клиента
        /// </summary>
        /// <param name="baseUrl">Базовый URL API</param>
        public HttpSharpHttpClient(string baseUrl)
        {
            _client = new RestClient(baseUrl);
        }

        /// <summary>
        /// Установка токена авторизации
        /// </summary>
        /// <param name="token">JWT токен</param>
        public void SetAuthToken(string token)
        {
            _authToken = token;
        }

        /// <summary>
        /// Создание запроса
        /// </summary>
        public RestRequest CreateRequest(string endpoint, Method method, object body = null, Dictionary<string, string> parameters = null)
        {
            var request = new RestRequest(endpoint, method);

            if (!string.IsNullOrEmpty(_authToken))
            {
                // Produces a header of the form "Authorization: Bearer <token>". A token set after
                // this request was created is not added to it.
                request.AddHeader("Authorization", $"Bearer {_authToken}");
            }

            if (parameters != null)
            {
                foreach (var param in parameters)
                {
                    // Each dictionary entry becomes one RestSharp parameter; for GET, RestSharp
                    // places these in the query string.
                    request.AddParameter(param.Key, param.Value);
                }
            }

            if (body != null)
            {
                // AddJsonBody serializes the object to JSON and sends it with a JSON content type.
                request.AddJsonBody(body);
            }

            return request;
        }

        /// <summary>
        /// Выполнение запроса
        /// </summary>
        public async UniTask<ApiResponse<T>> ExecuteRequestAsync<T>(RestRequest request)
        {
            // RestSharp reports transport and parsing failures on the response object instead of
            // throwing. In that case Data is null and the caller receives null. Only the envelope
            // is returned, so callers needing the HTTP status should use the non-generic overload.
            var response = await _client.ExecuteAsync<ApiResponse<T>>(request);
            
            return response.Data;
        }

        public async UniTask<RestResponse> ExecuteRequestAsync(RestRequest request)
        {
            // The as-cast yields null, rather than throwing, if the returned response is not a
            // RestResponse instance.
            return await _client.ExecuteAsync(request) as RestResponse;
        }
        /// <summary>
        /// Выполнение GET запроса
        /// </summary>
        public UniTask<ApiResponse<T>> GetAsync<T>(string endpoint, Dictionary<string, string> parameters = null)
        {
            // GET and DELETE helpers send only parameters and never a body.
            var request = CreateRequest(endpoint, Method.GET, parameters: parameters);
            return ExecuteRequestAsync<T>(request);
        }

        /// <summary>
        /// Выполнение POST запроса
        /// </summary>
        public UniTask<ApiResponse<T>> PostAsync<T>(string endpoint, object body)
        {
            // POST and PUT helpers send only a JSON body and no parameters.
            var request = CreateRequest(endpoint, Method.POST, body);
            return ExecuteRequestAsync<T>(request);
        }

        /// <summary>
        /// Выполнение PUT запроса
        /// </summary>
        public UniTask<ApiResponse<T>> PutAsync<T>(string endpoint, object body)
        {
            var request = CreateRequest(endpoint, Method.PUT, body);
            return ExecuteRequestAsync<T>(request);
        }

        /// <summary>
        /// Выполнение DELETE запроса
        /// </summary>
        public UniTask<ApiResponse<T>> DeleteAsync<T>(string endpoint, Dictionary<string, string> parameters = null)
        {
            var request = CreateRequest(endpoint, Method.DELETE, parameters: parameters);
            return ExecuteRequestAsync<T>(request);
        }

        /// <summary>
        /// Выполнение GET запроса
        /// </summary>
        public UniTask<RestResponse> GetAsync(string endpoint, Dictionary<string, string> parameters = null)
        {
            var request = CreateRequest(endpoint, Method.GET, parameters: parameters);
            return ExecuteRequestAsync(request);
        }

        /// <summary>
        /// Выполнение POST запроса
        /// </summary>
        public UniTask<RestResponse> PostAsync(string endpoint, object body)
        {
            var request = CreateRequest(endpoint, Method.POST, body);
            return ExecuteRequestAsync(request);
        }

        /// <summary>
        /// Выполнение PUT запроса
        /// </summary>
        public UniTask<RestResponse> PutAsync(string endpoint, object body)
        {
            var request = CreateRequest(endpoint, Method.PUT, body);
            return ExecuteRequestAsync(request);
        }

        /// <summary>
        /// Выполнение DELETE запроса
        /// </summary>
        public UniTask<RestResponse> DeleteAsync(string endpoint, Dictionary<string, string> parameters = null)
        {
            var request = CreateRequest(endpoint, Method.DELETE, parameters: parameters);
            return ExecuteRequestAsync(request);
        }

        /// <summary>
        /// Сброс токена авторизации
        /// </summary>
        public void ResetAuthToken()
        {
            // Requests built after this carry no Authorization header; requests already created
            // keep theirs.
            _authToken = null;
        }
    }
}
