/*
 * Data-free event type marking that a needed connection is unavailable.
 */
using Syvovo.Events;

namespace MelvoRio.CantWaitToLearn.Network.Events
{
	public class RequiredConnectionNotAvailableEvent : AbstractEvent
	{
	}
}
