using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using Cdm.Authentication.Clients;
using Cdm.Authentication.Utils;
using Cysharp.Threading.Tasks;
using Syvovo;
using Syvovo.Demo;
using Syvovo.Events;
using UnityEngine;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Authentication
{
    public class MobileGoogleAuthenticationController : AbstractGoogleAuthenticationController
    {
        [Inject] private UniWebViewAuthenticationFlowGoogle googleFlow;
        [Inject] private DemoMode demoMode;
        [Inject] private NotificationDialog notificationDialog;
        [Inject] private IEventDispatcher eventDispatcher;
        [Inject] private AccessTokenRefresher accessTokenRefresher;

        protected GoogleAuth auth;

        private UniTaskCompletionSource<GoogleUserInfo> completionSource;

        protected override void Initialize()
        {
            // All flow settings are assigned before listeners are attached and before any
            // Authenticate call starts the flow.
            googleFlow.privateMode = true;
            googleFlow.clientId = featureFlags.GoogleOauthClientId;
            googleFlow.redirectUri = featureFlags.GoogleOauthRedirectUri;
            googleFlow.scope = Scope;

            googleFlow.OnAuthenticationFinished.AddListener(OnGoogleTokenReceived);
            googleFlow.OnAuthenticationErrored.AddListener(OnGoogleAuthError);

            eventDispatcher.AddEventListener<GoogleAuthErrorSimulationEvent>(OnGoogleAuthErrorSimulation);
        }

        /// <summary>
        /// Starts the authentication flow and initiates the web view for user to login.
        /// Returns a UniTask that resolves when the authentication process completes.
        /// </summary>
        /// <returns>A UniTask containing a GoogleUserInfo object if successful, null if an error occurs.
        /// The GoogleUserInfo object contains the user's profile information.</returns>
        public override UniTask<GoogleUserInfo> Authenticate()
        {
            LogIfDemo("Starting authentication flow");

            // A pending source is reused, so overlapping Authenticate calls all wait on the same
            // result.
            if (completionSource == null || completionSource.Task.Status != UniTaskStatus.Pending)
            {
                completionSource = new UniTaskCompletionSource<GoogleUserInfo>();
            }

            // The result arrives later through OnGoogleTokenReceived or OnGoogleAuthError, which
            // complete the source.
            googleFlow.StartAuthenticationFlow();
            
            return completionSource.Task; // Return task that will complete when authentication is done
        }

        /// <summary>
        /// Unsubscribes from the authentication flow events.
        /// </summary>
        public void OnDestroy()
        {
            LogIfDemo("Destroying");
            googleFlow.OnAuthenticationErrored.RemoveListener(OnGoogleAuthError);
            googleFlow.OnAuthenticationFinished.RemoveListener(OnGoogleTokenReceived);
        }

        /// <summary>
        /// Callback method invoked when Google token is received during authentication.
        /// Fetches user information from Google's API and completes the authentication task.
        /// </summary>
        /// <param name="token">The Google authentication token received from the web view.
        /// Contains access token which is used to make API calls to get user info.</param>
        public async void OnGoogleTokenReceived(UniWebViewAuthenticationGoogleToken token)
        {
            // ExpiresAt is computed from the local clock now, e.g. ExpiresIn 3600 gives one hour
            // from this moment.
            var decodedToken = DecodeToken(token);

            LogIfDemo("Google token received, expires at: " + decodedToken.ExpiresAt.ToString("o"));
            accessTokenRefresher.SetToken(decodedToken, null);

            var httpClient = new HttpClient();
            var userInfoEndpoint = "https://www.googleapis.com/oauth2/v1/userinfo";
            // The user info request authenticates with the raw access token as a Bearer header.
            var authHeader = new AuthenticationHeaderValue("Bearer", token.AccessToken);
            GoogleUserInfo baseUserInfo;
            try
            {
                baseUserInfo = await UserInfoParser.GetUserInfoAsync<GoogleUserInfo>(httpClient, userInfoEndpoint, authHeader, CancellationToken.None);
            }
            catch (Exception e)
            {
                LogError($"User info request failed: {e.Message}");
                // A null result means failure to callers of Authenticate.
                completionSource?.TrySetResult(null);
                return;
            }

            var userInfo = new GoogleUserInfo
            {
                id = baseUserInfo.id,
                email = baseUserInfo.email,
                name = baseUserInfo.name,
                picture = baseUserInfo.picture
            };

            // TrySetResult does nothing if the source already completed, such as after an error.
            completionSource.TrySetResult(userInfo);
        }

        /// <summary>
        /// Callback method invoked when an error occurs during Google authentication.
        /// Handles error reporting and completes the authentication task.
        /// </summary>
        /// <param name="errorCode">The error code returned from the authentication process.</param>
        /// <param name="errorMessage">A description of what went wrong during authentication.</param>
        public void OnGoogleAuthError(long errorCode, string errorMessage)
        {
            // Log error with context
            LogError($"Error happened: {errorCode} {errorMessage}");

            // Only set null result if task hasn't completed
            if (completionSource != null && completionSource.Task.Status == Cysharp.Threading.Tasks.UniTaskStatus.Pending)
            {
                // A null result means failure or cancellation to callers of Authenticate.
                completionSource.TrySetResult(null);
            }

            // Code -1 is treated as a cancellation and shows no dialog; the simulation event also
            // sends -1.
            if (errorCode == -1) // user cancelled
            {
                return;
            }

            // Don't show an error message for cancellations
            if (errorMessage.ToLower().Contains("cancelled") || errorMessage.ToLower().Contains("canceled"))
            {
                return;
            }

            // Android and the editor show a message with a suggested solution; other platforms
            // show the plain failure message.
            if (Application.platform == RuntimePlatform.Android || Application.isEditor)
            {
                notificationDialog.Show("login-failed-title", "login-failed-potential-solution", true, false, null, true);
            }
            else
            {
                notificationDialog.Show("login-failed-title", "login-failed-message", true, false, null, true);
            }
        }

        /// <summary>
        /// Lets the event dispatcher trigger the error path without a real sign-in failure.
        /// </summary>
        private void OnGoogleAuthErrorSimulation(GoogleAuthErrorSimulationEvent _)
        {
            OnGoogleAuthError(-1, "Simulated error");
        }

        private OAuthTokenData DecodeToken(UniWebViewAuthenticationGoogleToken token)
        {
            return new OAuthTokenData
            {
                AccessToken = token.AccessToken,
                RefreshToken = token.RefreshToken,
                ExpiresAt = DateTime.UtcNow + TimeSpan.FromSeconds(token.ExpiresIn)
            };
        }

        /// <summary>
        /// Logs a message if the application is in demo mode.
        /// </summary>
        /// <param name="message">The message to log</param>
        private void LogIfDemo(string message)
        {
            // Log has an empty body, so even in demo mode nothing is written.
            if (demoMode.IsDemo)
            {
                Log(message);
            }
        }


        /// <summary>
        /// Logging of regular messages is disabled.
        /// </summary>
        /// <param name="message">The message to log to console</param>
        private void Log(string message)
        {
        }

        /// <summary>
        /// Logs an error to the console with a prefix indicating the source.
        /// </summary>
        /// <param name="message">The message to log to an error</param>
        private void LogError(string message)
        {
            Debug.LogError($"[{GetType().Name}] - {message}");
        }
    }

    internal class GoogleAuthErrorSimulationEvent : AbstractEvent
    {

    }
}
