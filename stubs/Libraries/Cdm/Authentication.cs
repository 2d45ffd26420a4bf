// Stand-in for Cdm.Authentication (Unity simple OAuth2): the authorization-code flow, the session, the browser and
// the Google client. The Google sign-in service itself is a stand-in (GoogleSignInStandIn): the "browser" asks it
// which account the user picks, and codes/tokens/user info it issued are answered by it without network; nothing
// is invented when no account is given (the sign-in is cancelled).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Cdm.Authentication.Browser;
using Cdm.Authentication.Utils;
using Newtonsoft.Json;

namespace Cdm.Authentication
{
    public interface IUserInfo
    {
        string id { get; }
        string name { get; }
        string email { get; }
        string picture { get; }
    }

    public interface IUserInfoProvider
    {
        Task<IUserInfo> GetUserInfoAsync(CancellationToken cancellationToken = default);
    }
}

namespace Cdm.Authentication.OAuth2
{
    public enum AuthenticationError { Cancelled, Timeout, Other }

    public class AuthenticationException : Exception
    {
        public AuthenticationException(AuthenticationError error, string message) : base(message) { this.error = error; }
        public AuthenticationError error { get; }
    }

    public class AccessTokenRequestException : Exception
    {
        public AccessTokenRequestException(string error, string message) : base(message) { this.error = error; }
        public string error { get; }
    }

    public class AccessTokenResponse
    {
        [JsonProperty("access_token")] public string accessToken { get; set; }
        [JsonProperty("token_type")] public string tokenType { get; set; }
        [JsonProperty("expires_in")] public long? expiresIn { get; set; }
        [JsonProperty("refresh_token")] public string refreshToken { get; set; }
        [JsonProperty("scope")] public string scope { get; set; }
        [JsonIgnore] public DateTime? issuedAt { get; set; }
        [JsonIgnore] public DateTime? expiresAt => issuedAt.HasValue && expiresIn.HasValue ? issuedAt.Value.AddSeconds(expiresIn.Value) : (DateTime?)null;

        public bool HasRefreshToken() => !string.IsNullOrEmpty(refreshToken);
        public AuthenticationHeaderValue GetAuthenticationHeader() => new AuthenticationHeaderValue(string.IsNullOrEmpty(tokenType) ? "Bearer" : tokenType, accessToken);
    }

    public abstract class AuthorizationCodeFlow : IDisposable
    {
        public class Configuration
        {
            public string clientId;
            public string clientSecret;
            public string redirectUri;
            public string scope;
        }

        private string state;

        protected AuthorizationCodeFlow(Configuration configuration) { this.configuration = configuration; }

        public Configuration configuration { get; }
        public abstract string authorizationUrl { get; }
        public abstract string accessTokenUrl { get; }
        public AccessTokenResponse accessTokenResponse { get; protected set; }
        protected HttpClient httpClient { get; } = new HttpClient();

        public string GetAuthorizationUrl()
        {
            state = Guid.NewGuid().ToString("N");
            var query = new Dictionary<string, string>
            {
                ["response_type"] = "code",
                ["client_id"] = configuration.clientId,
                ["redirect_uri"] = configuration.redirectUri,
                ["scope"] = configuration.scope,
                ["state"] = state,
            };
            return authorizationUrl + "?" + string.Join("&", query.Where(q => q.Value != null).Select(q => q.Key + "=" + Uri.EscapeDataString(q.Value)));
        }

        // Takes the code from the redirect and asks the token endpoint (the sign-in stand-in) for tokens.
        public Task<AccessTokenResponse> ExchangeCodeForAccessTokenAsync(string redirectUrl, CancellationToken cancellationToken = default)
        {
            var query = UserInfoParser.ParseQuery(redirectUrl);
            if (query.TryGetValue("error", out var error)) throw new AuthenticationException(AuthenticationError.Other, error);
            if (state != null && query.TryGetValue("state", out var returned) && returned != state)
                throw new AuthenticationException(AuthenticationError.Other, "The state returned with the authorization code does not match.");
            query.TryGetValue("code", out var code);
            // No request goes to accessTokenUrl, and the cancellation token is never checked. The
            // real flow POSTs the code, client id, client secret and redirect URI to that URL over
            // httpClient.
            var json = Cdm.Authentication.GoogleSignInStandIn.ExchangeCode(code);
            if (json == null) throw new AccessTokenRequestException("invalid_grant", "The authorization code is unknown or was already used.");
            return Task.FromResult(Store(json));
        }

        public Task<AccessTokenResponse> RefreshTokenAsync(CancellationToken cancellationToken = default)
        {
            if (accessTokenResponse == null || !accessTokenResponse.HasRefreshToken())
                throw new AccessTokenRequestException("invalid_request", "There is no refresh token.");
            var json = Cdm.Authentication.GoogleSignInStandIn.Refresh(accessTokenResponse.refreshToken);
            if (json == null) throw new AccessTokenRequestException("invalid_grant", "The refresh token is unknown.");
            var refresh = accessTokenResponse.refreshToken;
            var response = Store(json);
            response.refreshToken ??= refresh;
            return Task.FromResult(response);
        }

        private AccessTokenResponse Store(string json)
        {
            var response = JsonConvert.DeserializeObject<AccessTokenResponse>(json);
            response.issuedAt = DateTime.UtcNow;
            accessTokenResponse = response;
            return response;
        }

        public virtual void Dispose() => httpClient.Dispose();
    }

    public class AuthenticationSession : IDisposable
    {
        private readonly AuthorizationCodeFlow client;
        private readonly IBrowser browser;

        public AuthenticationSession(AuthorizationCodeFlow client, IBrowser browser)
        {
            this.client = client;
            this.browser = browser;
        }

        // Opens the sign-in window; a closed window throws AuthenticationException (error Cancelled).
        public async Task<AccessTokenResponse> AuthenticateAsync(CancellationToken cancellationToken = default)
        {
            var result = await browser.StartAsync(client.GetAuthorizationUrl(), client.configuration.redirectUri, cancellationToken);
            if (result.status == BrowserStatus.Success)
                return await client.ExchangeCodeForAccessTokenAsync(result.redirectUrl, cancellationToken);
            throw new AuthenticationException(result.status == BrowserStatus.UserCanceled ? AuthenticationError.Cancelled : AuthenticationError.Other, result.error);
        }

        public Task<AccessTokenResponse> RefreshTokenAsync(CancellationToken cancellationToken = default) => client.RefreshTokenAsync(cancellationToken);

        public Task<IUserInfo> GetUserInfoAsync(CancellationToken cancellationToken = default)
        {
            if (client is IUserInfoProvider provider) return provider.GetUserInfoAsync(cancellationToken);
            throw new NotSupportedException($"{client.GetType().Name} does not provide user info.");
        }

        public void Dispose() => client.Dispose();
    }
}

namespace Cdm.Authentication.Browser
{
    public enum BrowserStatus { Success, UserCanceled, UnknownError }

    public class BrowserResult
    {
        public BrowserResult(BrowserStatus status, string redirectUrl) : this(status, redirectUrl, null) { }
        public BrowserResult(BrowserStatus status, string redirectUrl, string error)
        {
            this.status = status;
            this.redirectUrl = redirectUrl;
            this.error = error;
        }

        public BrowserStatus status { get; }
        public string redirectUrl { get; }
        public string error { get; }
    }

    public interface IBrowser
    {
        Task<BrowserResult> StartAsync(string loginUrl, string redirectUrl, CancellationToken cancellationToken = default);
    }

    // The system browser: here the sign-in stand-in's window, which returns the account its user gave, or is closed.
    public class StandaloneBrowser : IBrowser
    {
        public string closePageResponse = "<html><body><b>DONE!</b><br>(You can close this tab/window now)</body></html>";

        public Task<BrowserResult> StartAsync(string loginUrl, string redirectUrl, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // No browser opens and nothing listens on redirectUrl, so closePageResponse is never
            // served. The real StandaloneBrowser opens loginUrl in the system browser and waits
            // for the redirect on a local HTTP listener at redirectUrl, then answers that page
            // with closePageResponse.
            var account = Cdm.Authentication.GoogleSignInStandIn.TakeAccount();
            if (account == null)
                return Task.FromResult(new BrowserResult(BrowserStatus.UserCanceled, null, "The user closed the sign-in window."));
            UserInfoParser.ParseQuery(loginUrl).TryGetValue("state", out var state);
            var code = Cdm.Authentication.GoogleSignInStandIn.IssueCode(account);
            var url = redirectUrl + (redirectUrl != null && redirectUrl.Contains("?") ? "&" : "?") + "code=" + Uri.EscapeDataString(code)
                      + (state != null ? "&state=" + Uri.EscapeDataString(state) : "");
            return Task.FromResult(new BrowserResult(BrowserStatus.Success, url));
        }
    }
}

namespace Cdm.Authentication.Clients
{
    using Cdm.Authentication.OAuth2;

    public class GoogleUserInfo : IUserInfo
    {
        [JsonProperty("id")] public string id { get; set; }
        [JsonProperty("name")] public string name { get; set; }
        [JsonProperty("email")] public string email { get; set; }
        [JsonProperty("picture")] public string picture { get; set; }
        [JsonProperty("locale")] public string locale { get; set; }
    }

    public class GoogleAuth : AuthorizationCodeFlow, IUserInfoProvider
    {
        public GoogleAuth(Configuration configuration) : base(configuration) { }

        public override string authorizationUrl => "https://accounts.google.com/o/oauth2/v2/auth";
        public override string accessTokenUrl => "https://oauth2.googleapis.com/token";
        public string userInfoUrl => "https://www.googleapis.com/oauth2/v1/userinfo";

        public async Task<IUserInfo> GetUserInfoAsync(CancellationToken cancellationToken = default)
        {
            if (accessTokenResponse == null) throw new AccessTokenRequestException("unauthorized", "Sign in first: there is no access token.");
            return await UserInfoParser.GetUserInfoAsync<GoogleUserInfo>(httpClient, userInfoUrl, accessTokenResponse.GetAuthenticationHeader(), cancellationToken);
        }
    }
}

namespace Cdm.Authentication.Utils
{
    public static class UserInfoParser
    {
        // GETs the user info with the given authorization. Tokens that the sign-in stand-in issued are answered by it
        // (no request leaves the machine); any other token goes to `url` for real.
        public static async Task<T> GetUserInfoAsync<T>(HttpClient httpClient, string url, AuthenticationHeaderValue authenticationHeader, CancellationToken cancellationToken = default)
            where T : IUserInfo
        {
            var token = authenticationHeader?.Parameter;
            if (Cdm.Authentication.GoogleSignInStandIn.IsStandInToken(token))
                return JsonConvert.DeserializeObject<T>(Cdm.Authentication.GoogleSignInStandIn.UserInfoJson(token));
            if (token != null && token.Contains("standin-"))
                throw new Cdm.Authentication.OAuth2.AuthenticationException(Cdm.Authentication.OAuth2.AuthenticationError.Other, "The access token is no longer valid.");

            using var request = new HttpRequestMessage(HttpMethod.Get, url);
            request.Headers.Authorization = authenticationHeader;
            using var response = await httpClient.SendAsync(request, cancellationToken);
            var text = await response.Content.ReadAsStringAsync(cancellationToken);
            if (!response.IsSuccessStatusCode)
                throw new Cdm.Authentication.OAuth2.AuthenticationException(Cdm.Authentication.OAuth2.AuthenticationError.Other, $"User info request failed: {(int)response.StatusCode} {text}");
            return JsonConvert.DeserializeObject<T>(text);
        }

        internal static Dictionary<string, string> ParseQuery(string url)
        {
            var result = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(url)) return result;
            int q = url.IndexOf('?');
            var query = q >= 0 ? url.Substring(q + 1) : url;
            int hash = query.IndexOf('#');
            if (hash >= 0) query = query.Substring(0, hash);
            foreach (var part in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                var key = Uri.UnescapeDataString(eq >= 0 ? part.Substring(0, eq) : part);
                result[key] = eq >= 0 ? Uri.UnescapeDataString(part.Substring(eq + 1).Replace('+', ' ')) : "";
            }
            return result;
        }
    }
}
