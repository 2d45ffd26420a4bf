using System.Text.RegularExpressions;
using Cdm.Authentication.Browser;
using Cdm.Authentication.Clients;
using Cdm.Authentication.OAuth2;
using Cysharp.Threading.Tasks;
using Polyglot;
using UnityEngine;
using UnityEngine.Networking;

namespace MelvoRio.CantWaitToLearn.Authentication
{
    /// <summary>
    /// Controller that handles Google OAuth authentication for standalone (desktop) platforms.
    /// Uses the system browser with a localized close page to complete the OAuth flow.
    /// </summary>
    public partial class StandaloneGoogleAuthenticationController : AbstractGoogleAuthenticationController
    {
        protected GoogleAuth auth;

        protected string ClientSecret => featureFlags.GoogleOauthClientSecret;

        /// <summary>
        /// Groups: 1 the whole element, 2 the localizationKey value, 3 the inner text; the lazy
        /// inner match stops at the first closing tag.
        /// </summary>
        private string HTMLElementLocalizationKeyRegex => @"(<[^>]*localizationKey\s*=\s*""([^""]*)""[^>]*>(.*?)<\/[^>]*>)";

        private string ClosePageResponsePath => "StandaloneBrowser/ClassroomLoginClosePageResponse";

        private string ClosePageResponseText { get; set; }


        /// <summary>
        /// Initializes the Google OAuth handler with necessary credentials.
        /// </summary>
        protected override void Initialize()
        {
            // Configure the Google OAuth2 client with credentials from the feature flags
            auth = new GoogleAuth(new AuthorizationCodeFlow.Configuration
            {
                clientId = ClientId,
                clientSecret = ClientSecret,
                redirectUri = RedirectUri,
                scope = Scope
            });
        }

        /// <summary>
        /// Loads and localises the close page once; later calls reuse the cached text unless it is
        /// empty.
        /// </summary>
        async UniTask EnsureClosePageResponseInitialized()
        {
            if (string.IsNullOrEmpty(ClosePageResponseText))
            {
                var textAsset = await Resources.LoadAsync<TextAsset>(ClosePageResponsePath) as TextAsset;
                ClosePageResponseText = Regex.Replace(textAsset.text, HTMLElementLocalizationKeyRegex, match =>
                {
                    string fullMatch = match.Groups[1].Value;
                    string localizationKey = match.Groups[2].Value;
                    string innerText = match.Groups[3].Value;

                    // Replace only the innerText within the tag
                    string localizedText = Polyglot.Localization.Get(localizationKey);
                    // Replaces every occurrence of the inner text in the element, including any in
                    // its attributes; an empty inner text gets the localized text inserted in its place.
                    return string.IsNullOrEmpty(innerText)
                        ? fullMatch.Insert(match.Groups[3].Index - match.Index, localizedText)
                        : fullMatch.Replace(innerText, localizedText);
                });

                // The text has been copied into ClosePageResponseText, so the asset can be
                // unloaded.
                Resources.UnloadAsset(textAsset);
            }
        }

        /// <summary>
        /// Initiates the Google authentication process asynchronously.
        /// </summary>
        /// <returns>
        /// Returns a Task containing the authenticated user information on success, null on failure.
        /// </returns>
        public override async UniTask<GoogleUserInfo> Authenticate()
        {
            // Passes false to the overload that takes a flag.
            return await Authenticate(false);
        }

        async UniTask<StandaloneBrowser> GetCustomStandaloneBrowser()
        {
            await EnsureClosePageResponseInitialized();

            // Every call returns a new browser that shows the localised page after the redirect.
            return new StandaloneBrowser()
            {
                closePageResponse = ClosePageResponseText
            };
        }
    }
}
