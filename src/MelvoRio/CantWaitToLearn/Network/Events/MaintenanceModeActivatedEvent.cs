/*
 * Data-free event type marking that maintenance mode has turned on.
 */
using Syvovo.Events;

namespace MelvoRio.CantWaitToLearn.Network.Events
{
	public class MaintenanceModeActivatedEvent : AbstractEvent
	{
	}
}
