using System;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace MelvoRio.CantWaitToLearn.Authentication
{
    /// <summary>
    /// Keeps the signed-in Google user's token and hands out a valid access token, refreshing it
    /// through the sign-in controller that issued it once it has expired.
    /// </summary>
    public class AccessTokenRefresher
    {
        private OAuthTokenData token;
        private Func<UniTask<OAuthTokenData>> refresh;

        public bool HasToken => token != null;

        public void SetToken(OAuthTokenData tokenData, Func<UniTask<OAuthTokenData>> refreshToken)
        {
            token = tokenData;
            refresh = refreshToken;
        }

        public async UniTask<string> GetAccessToken()
        {
            if (token == null) return null;

            if (token.ExpiresAt <= DateTime.UtcNow && refresh != null && !string.IsNullOrEmpty(token.RefreshToken))
            {
                try
                {
                    var refreshed = await refresh();
                    refreshed.RefreshToken ??= token.RefreshToken;
                    token = refreshed;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            return token.AccessToken;
        }

        public void Reset()
        {
            token = null;
            refresh = null;
        }
    }
}
