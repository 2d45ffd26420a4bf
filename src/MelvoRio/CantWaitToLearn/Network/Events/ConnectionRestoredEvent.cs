/*
 * Data-free event that OnlineStatusChecker dispatches when IsOnline turns from false to true.
 */
using Syvovo.Events;

namespace MelvoRio.CantWaitToLearn.Network.Events
{
	public class ConnectionRestoredEvent : AbstractEvent
	{
	}
}
