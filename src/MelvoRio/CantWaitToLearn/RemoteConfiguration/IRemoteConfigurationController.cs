/*
 * Fetches remote configuration, tells whether a critical update is needed, and triggers the update
 * flow.
 */
using Cysharp.Threading.Tasks;

namespace MelvoRio.CantWaitToLearn.RemoteConfiguration
{
    public interface IRemoteConfigurationController
    {
        UniTask FetchConfig();
        bool IsCriticalUpdateNeeded();
        void TriggerUpdateNeeded();
    }
}
