/*
 * Runs the browser OAuth sign-in and passes the resulting token to the shared
 * AccessTokenRefresher, together with a refresh delegate bound to the same session. It then
 * returns the signed-in user's info. A cancelled sign-in returns null without retrying. Any other
 * failure retries the whole flow once before logging and returning null.
 */
using System;
using Cdm.Authentication.Clients;
using Cdm.Authentication.OAuth2;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Authentication
{
    public partial class StandaloneGoogleAuthenticationController
    {
        [Inject] private AccessTokenRefresher accessTokenRefresher;

        /// <summary>
        /// Opens the browser sign-in, keeps the token for the data service and returns the user's
        /// info; null when the user closes the window or sign-in fails again on the retry.
        /// </summary>
        public async UniTask<GoogleUserInfo> Authenticate(bool isRetry)
        {
            try
            {
                var session = new AuthenticationSession(auth, await GetCustomStandaloneBrowser());
                var tokenResponse = await session.AuthenticateAsync();
                // The delegate captures this session, so later refreshes go through the client and
                // credentials that issued the token.
                accessTokenRefresher.SetToken(ToTokenData(tokenResponse), async () => ToTokenData(await session.RefreshTokenAsync()));
                return await session.GetUserInfoAsync() as GoogleUserInfo;
            }
            catch (AuthenticationException e) when (e.error == AuthenticationError.Cancelled)
            {
                return null;
            }
            catch (Exception e)
            {
                // The isRetry flag limits the recursion to a single second attempt.
                if (!isRetry) return await Authenticate(true);
                Debug.LogError($"[{GetType().Name}] Google sign-in failed: {e.Message}");
                return null;
            }
        }

        private static OAuthTokenData ToTokenData(AccessTokenResponse response)
        {
            return new OAuthTokenData
            {
                AccessToken = response.accessToken,
                RefreshToken = response.refreshToken,
                ExpiresAt = response.expiresAt ?? DateTime.MaxValue
            };
        }
    }
}
