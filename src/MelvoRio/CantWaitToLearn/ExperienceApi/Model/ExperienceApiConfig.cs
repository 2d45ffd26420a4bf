/*
 * Holds the app-side xAPI settings as a ScriptableObject asset edited in the inspector and read
 * through the IExperienceApiConfig getters. The getters only pass on the serialized fields and
 * check nothing, so a negative retry count or interval reaches callers exactly as set.
 */
using UnityEngine;

namespace MelvoRio.CantWaitToLearn.ExperienceApi.Model
{
    /// <summary>
    /// App-side xAPI settings (Resources ExperienceApi/ExperienceApiConfig); the stores themselves
    /// come with each programme's remote configuration.
    /// </summary>
    public class ExperienceApiConfig : ScriptableObject, IExperienceApiConfig
    {
        /// <summary>
        /// Relative resource path of this asset, given without a file extension.
        /// </summary>
        public const string ResourcePath = "ExperienceApi/ExperienceApiConfig";

        [SerializeField] private string debugApiEndpoint;
        [SerializeField] private bool overrideApiEndpoint;
        [SerializeField] private bool overrideStatementTrackingConfig;
        [SerializeField] private bool trackProgrammeIdInExtensions = true;
        [SerializeField] private int retryTimes = 3;
        /// <summary>Milliseconds between attempts.</summary>
        [SerializeField] private int retryInterval = 1000;

        public string DebugApiEndpoint => debugApiEndpoint;
        public bool OverrideApiEndpoint => overrideApiEndpoint;
        public bool OverrideStatementTrackingConfig => overrideStatementTrackingConfig;
        public bool TrackProgrammeIdInExtensions => trackProgrammeIdInExtensions;
        public int RetryTimes => retryTimes;
        public int RetryInterval => retryInterval;
    }
}
