// Stand-in for the Google sign-in service (its account window, token endpoint and user-info endpoint), shared by
// the Cdm.Authentication and UniWebView stand-ins. It is not rebuilt and invents no account: a sign-in returns
// the account that the stand-in's user gives (NextEmail / NextName / NextId, taken by the next sign-in, or the
// environment variables GOOGLE_SIGNIN_EMAIL / GOOGLE_SIGNIN_NAME / GOOGLE_SIGNIN_ID for every sign-in); with
// nothing given, the sign-in is cancelled as when the user closes the window.
using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Cdm.Authentication
{
    public static class GoogleSignInStandIn
    {
        public sealed class Account
        {
            public string Id;
            public string Email;
            public string Name;
            public string Picture;
        }

        // The account the next sign-in gives (used once).
        public static string NextEmail { get; set; }
        public static string NextName { get; set; }
        public static string NextId { get; set; }

        private static readonly ConcurrentDictionary<string, Account> codes = new ConcurrentDictionary<string, Account>();
        private static readonly ConcurrentDictionary<string, Account> accessTokens = new ConcurrentDictionary<string, Account>();
        private static readonly ConcurrentDictionary<string, Account> refreshTokens = new ConcurrentDictionary<string, Account>();

        static GoogleSignInStandIn()
        {
            UnityEngine.EngineLoop.ResetHooks += Reset;
        }

        public static void Reset()
        {
            NextEmail = NextName = NextId = null;
            codes.Clear();
            accessTokens.Clear();
            refreshTokens.Clear();
        }

        // What the user picks in the sign-in window: the given account, or null (the window was closed).
        public static Account TakeAccount()
        {
            string email = NextEmail, name = NextName, id = NextId;
            NextEmail = NextName = NextId = null;
            if (string.IsNullOrEmpty(email))
            {
                email = Environment.GetEnvironmentVariable("GOOGLE_SIGNIN_EMAIL");
                name = Environment.GetEnvironmentVariable("GOOGLE_SIGNIN_NAME");
                id = Environment.GetEnvironmentVariable("GOOGLE_SIGNIN_ID");
            }
            if (string.IsNullOrEmpty(email)) return null;
            return new Account { Email = email, Name = string.IsNullOrEmpty(name) ? null : name, Id = string.IsNullOrEmpty(id) ? IdFor(email) : id };
        }

        // Google's ids are stable numbers per account; here one is derived from the given email.
        private static string IdFor(string email)
        {
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(email.Trim().ToLowerInvariant()));
            var sb = new StringBuilder("1");
            for (int i = 0; i < 10; i++) sb.Append((hash[i] % 100).ToString("00"));
            return sb.ToString();
        }

        public static string IssueCode(Account account)
        {
            var code = "4/standin-" + Guid.NewGuid().ToString("N");
            codes[code] = account;
            return code;
        }

        // The token endpoint's JSON answer for an authorization code or a refresh token, or null if unknown.
        public static string ExchangeCode(string code) => codes.TryRemove(code ?? "", out var account) ? IssueTokens(account, true) : null;
        public static string Refresh(string refreshToken) => refreshTokens.TryGetValue(refreshToken ?? "", out var account) ? IssueTokens(account, false) : null;

        // Issues tokens for the account straight away (the web-view flow, which gets tokens without a separate code step).
        public static string IssueTokens(Account account, bool withRefreshToken)
        {
            var access = "ya29.standin-" + Guid.NewGuid().ToString("N");
            accessTokens[access] = account;
            var json = new JObject
            {
                ["access_token"] = access,
                ["expires_in"] = 3599,
                ["scope"] = "openid https://www.googleapis.com/auth/userinfo.email https://www.googleapis.com/auth/userinfo.profile",
                ["token_type"] = "Bearer",
            };
            if (withRefreshToken)
            {
                var refresh = "1//standin-" + Guid.NewGuid().ToString("N");
                refreshTokens[refresh] = account;
                json["refresh_token"] = refresh;
            }
            return json.ToString(Newtonsoft.Json.Formatting.None);
        }

        public static bool IsStandInToken(string accessToken) => accessToken != null && accessTokens.ContainsKey(accessToken);

        // The user-info endpoint's JSON answer for a token this stand-in issued, or null.
        public static string UserInfoJson(string accessToken)
        {
            if (accessToken == null || !accessTokens.TryGetValue(accessToken, out var a)) return null;
            var json = new JObject { ["id"] = a.Id, ["email"] = a.Email, ["verified_email"] = true };
            if (a.Name != null) json["name"] = a.Name;
            if (a.Picture != null) json["picture"] = a.Picture;
            return json.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
