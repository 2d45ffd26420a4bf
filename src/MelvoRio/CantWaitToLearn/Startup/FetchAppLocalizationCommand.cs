/*
 * Downloads the app-wide localization text at startup and applies it. Execute reads the host and
 * file address from the remote configuration, which must already be set, joins them into one URL
 * and sends a GET. On success the text is loaded into the localization provider and then
 * persisted. Failures are only logged and never thrown, so callers awaiting Execute continue
 * either way.
 */
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.Content;
using MelvoRio.CantWaitToLearn.Localization;
using MelvoRio.CantWaitToLearn.Network;
using System;
using System.Net.Http;
using UnityEngine;
using Zenject;
using MelvoRio.CantWaitToLearn.RemoteConfiguration;
using MelvoRio.CantWaitToLearn.Utils;
using MelvoRio.CantWaitToLearn.RemoteContent;

namespace MelvoRio.CantWaitToLearn.Startup
{
    public class FetchAppLocalizationCommand
    {
        [Inject]
        protected PersistentContentService persistentContentService;

        [Inject]
        protected LocalizationProvider localizationProvider;

        [Inject]
        protected RemoteConfigurationProvider remoteConfigProvider;

        public async UniTask Execute()
        {
            // Get remote config
            ALVERIXRemoteConfig remoteConfig = remoteConfigProvider.GetRemoteConfig();

            // Fetch remote localization
            Uri uri = new Uri(UrlUtils.UrlCombine(remoteConfig.RemoteContentHostAddress, remoteConfig.LocalizationFileAddress));
            WebRequest request = new WebRequest(uri, Best.HTTP.HTTPMethods.Get);
            await request.Send();

            if (request.IsSuccess)
            {  
                // Success, load and persist new localization
                string localizationContent = request.Response.DataAsText;
                // Loading comes before persisting, so the new text is already applied in this
                // session even if writing it to storage throws afterwards.
                localizationProvider.LoadLocalization(localizationContent);
                localizationProvider.PersistAppLocalization(localizationContent);
            }
            else if (request.ResultState == WebRequest.ResultStateType.NetworkIssue)
            {
                // Could not load the remote file due to network issues - no internet connection or server is unavailable.
                Debug.LogWarning($"[{GetType().Name}] Cannot fetch remote localisation due to network issue.");
            }
            else
            {
                // Any failure that is not a network issue, such as an error status code, is logged
                // as an error with the result state, status code and exception message. The
                // exception itself is logged separately only when one exists.
                Debug.LogError($"[{GetType().Name}] Cannot fetch remote localisation due to request error. Result: {request.ResultState}" +
                    $"Status code: {request.ResultStatusCode}. Exception: {request.RequestException?.Message}");

                if (request.RequestException != null)
                {
                    Debug.LogException(request.RequestException);
                }
            }
        }

        public class Factory : PlaceholderFactory<FetchAppLocalizationCommand>
        {
        }
    }
}
