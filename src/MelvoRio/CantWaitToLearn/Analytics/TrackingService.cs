/*
 * Subscribes to screen-open events for its lifetime and writes each one to the Unity log.
 * StartTrackingUser sets a flag and logs the stage, version and release user properties.
 * Initialize and Dispose must be paired, as both use the same OnTrackScreen handler.
 */
using System;
using Syvovo.Events;
using Syvovo.Stage;
using Syvovo.Version;
using UnityEngine;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Analytics
{
    /// <summary>
    /// Records analytics: screens as they open, and the user properties once tracking of the
    /// user starts. Records go to the log.
    /// </summary>
    public class TrackingService : IInitializable, IDisposable
    {
        [Inject] private readonly IEventDispatcher eventDispatcher;
        [Inject] private readonly AppVersion appVersion;
        [Inject] private readonly AppStage appStage;

        /// <summary>
        /// Set by StartTrackingUser and never cleared here.
        /// </summary>
        public bool IsTrackingUser { get; private set; }

        public void Initialize()
        {
            eventDispatcher.AddEventListener<TrackScreenEvent>(OnTrackScreen);
        }

        public void Dispose()
        {
            eventDispatcher.RemoveEventListener<TrackScreenEvent>(OnTrackScreen);
        }

        public void StartTrackingUser()
        {
            IsTrackingUser = true;
            // The same AppVersion supplies both the version and the release values, which differ
            // only in the flag passed.
            Debug.Log($"[Analytics] user properties: {AnalyticsHelper.AppStageUserProperty}={appStage.Stage}, " +
                      $"{AnalyticsHelper.AppVersionUserProperty}={appVersion.GetVersionString(false)}, " +
                      $"{AnalyticsHelper.AppReleaseUserProperty}={appVersion.GetVersionString(true)}");
        }

        private void OnTrackScreen(TrackScreenEvent evt)
        {
            Debug.Log($"[Analytics] screen: {evt.ScreenName}");
        }
    }
}
