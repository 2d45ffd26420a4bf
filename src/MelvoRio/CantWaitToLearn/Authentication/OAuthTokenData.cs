/*
 * Holds an OAuth access token, its refresh token and when the access token expires.
 */
using System;

namespace MelvoRio.CantWaitToLearn.Authentication
{
    public class OAuthTokenData
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime ExpiresAt { get; set; }
    }
}
