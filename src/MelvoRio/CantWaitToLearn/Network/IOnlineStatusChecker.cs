/*
 * Online and internet-reachable status as UniRx reactive booleans that can be subscribed to.
 */
using UniRx;

namespace MelvoRio.CantWaitToLearn.Network
{
    public interface IOnlineStatusChecker
    {
        ReactiveProperty<bool> IsOnline { get; }
        ReactiveProperty<bool> IsInternetReachable { get; }
    }
}
