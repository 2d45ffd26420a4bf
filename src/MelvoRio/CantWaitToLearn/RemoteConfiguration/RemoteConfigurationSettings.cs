/*
 * Holds the remote configuration URL, set in the inspector and read-only from code; ResourcePath
 * is the Resources path of this asset.
 */
using UnityEngine;

namespace MelvoRio.CantWaitToLearn.RemoteConfiguration
{
    /// <summary>Where the remote configuration is served (Resources "RemoteConfiguration/RemoteConfigurationSettings").</summary>
    public class RemoteConfigurationSettings : ScriptableObject
    {
        public const string ResourcePath = "RemoteConfiguration/RemoteConfigurationSettings";

        [SerializeField] private string remoteConfigUrl;

        public string RemoteConfigUrl => remoteConfigUrl;
    }
}
