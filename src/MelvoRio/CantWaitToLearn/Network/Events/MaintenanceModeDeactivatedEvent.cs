/*
 * Data-free event type marking that maintenance mode has turned off.
 */
using Syvovo.Events;

namespace MelvoRio.CantWaitToLearn.Network.Events
{
	public class MaintenanceModeDeactivatedEvent : AbstractEvent
	{
	}
}
