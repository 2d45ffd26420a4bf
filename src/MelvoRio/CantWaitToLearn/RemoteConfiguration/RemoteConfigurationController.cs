/*
 * FetchConfig loads the settings resource, sends a GET to its URL, and takes the JSON from the
 * response or else from the copy cached on an earlier success; with neither it throws. The JSON is
 * deserialized with the encrypted-property converter and handed to RemoteConfigurationProvider.
 * IsCriticalUpdateNeeded and TriggerUpdateNeeded read that provider, so FetchConfig must run first
 * for them to see a config.
 */
using System;
using System.IO;
using Best.HTTP;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Syvovo.Events;
using Syvovo.Version;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Network;
using MelvoRio.CantWaitToLearn.Network.Events;
using MelvoRio.CantWaitToLearn.RemoteConfiguration.Model;
using MelvoRio.CantWaitToLearn.Startup;
using Zenject;

namespace MelvoRio.CantWaitToLearn.RemoteConfiguration
{
    /// <summary>
    /// Fetches the remote configuration from the address in the settings, keeps the last one
    /// fetched on the device for offline starts, and hands it to RemoteConfigurationProvider.
    /// </summary>
    public class RemoteConfigurationController : IRemoteConfigurationController
    {
        [Inject] private readonly RemoteConfigurationProvider remoteConfigurationProvider;
        [Inject] private readonly IRemoteConfigKeys remoteConfigKeys;
        [Inject] private readonly AppVersion appVersion;
        [Inject] private readonly IEventDispatcher eventDispatcher;

        private static string CachedConfigPath => Path.Combine(Application.persistentDataPath, "remote-config.json");

        public async UniTask FetchConfig()
        {
            var settings = Resources.Load<RemoteConfigurationSettings>(RemoteConfigurationSettings.ResourcePath);
            var request = new WebRequest(new Uri(settings.RemoteConfigUrl), HTTPMethods.Get);
            await request.Send();
            string json;
            if (request.IsSuccess)
            {
                json = request.Response.DataAsText;
                // Each successful response overwrites the cache, so an offline start uses the
                // latest config fetched.
                File.WriteAllText(CachedConfigPath, json);
            }
            else if (File.Exists(CachedConfigPath))
            {
                Debug.LogWarning($"[{GetType().Name}] Remote config unavailable ({request.ResultState} {request.ResultStatusCode}); using the cached one.");
                json = File.ReadAllText(CachedConfigPath);
            }
            else if (request.ResultState == WebRequest.ResultStateType.NetworkIssue)
            {
                throw new RequiredConnectionNotAvailableException();
            }
            else
            {
                throw request.RequestException ?? new Exception($"Remote config request failed: {request.ResultStatusCode}");
            }

            var config = JsonConvert.DeserializeObject<ALVERIXRemoteConfig>(json, new EncryptedPropertyJsonConverter(remoteConfigKeys.PrivateKey));
            remoteConfigurationProvider.SetRemoteConfig(config);
        }

        /// <summary>True when the app version is below the config's minimum app version.</summary>
        public bool IsCriticalUpdateNeeded()
        {
            var minimum = remoteConfigurationProvider.GetRemoteConfig()?.MinimumAppVersion;
            if (string.IsNullOrEmpty(minimum)) return false;
            // Example: app 1.2.0 against minimum 1.3.0 gives true, and equal versions give false.
            // Both strings must parse as semantic versions, or Parse throws.
            return SemanticVersioning.Version.Parse(appVersion.GetVersionString(false)) < SemanticVersioning.Version.Parse(minimum);
        }

        public void TriggerUpdateNeeded()
        {
            var config = remoteConfigurationProvider.GetRemoteConfig();
            eventDispatcher.DispatchEvent(new CriticalUpdateRequiredEvent(appVersion.GetVersionString(false), config?.MinimumAppVersion, config?.StoreUrl));
            // The event is dispatched either way; the update panel appears only when a StartupView
            // is found among the loaded objects.
            var startupView = UnityEngine.Object.FindObjectOfType<StartupView>();
            if (startupView != null) startupView.ShowAppUpdatePanel(config?.StoreUrl);
        }
    }
}
