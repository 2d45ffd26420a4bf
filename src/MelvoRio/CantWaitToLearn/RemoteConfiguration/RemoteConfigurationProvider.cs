/*
 * Keeps one remote configuration in memory: SetRemoteConfig replaces it and GetRemoteConfig
 * returns it, or the field's default before any set.
 */
namespace MelvoRio.CantWaitToLearn.RemoteConfiguration
{
    /// <summary>Holds the remote configuration last fetched.</summary>
    public class RemoteConfigurationProvider
    {
        private ALVERIXRemoteConfig remoteConfig;

        public ALVERIXRemoteConfig GetRemoteConfig() => remoteConfig;

        public void SetRemoteConfig(ALVERIXRemoteConfig config)
        {
            remoteConfig = config;
        }
    }
}
