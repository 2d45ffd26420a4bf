/*
 * Data-free event that OnlineStatusChecker dispatches when IsOnline turns from true to false.
 */
using Syvovo.Events;

namespace MelvoRio.CantWaitToLearn.Network.Events
{
	public class ConnectionLostEvent : AbstractEvent
	{
	}
}
