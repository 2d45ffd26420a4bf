/*
 * An AbstractEvent subclass carrying one PlaySessionModel, the same payload shape as the ended
 * event.
 */
using Syvovo.Events;
using MelvoRio.CantWaitToLearn.PlaySession.Model;

namespace MelvoRio.CantWaitToLearn.PlaySession.Events
{
    public class PlaySessionStartedEvent : AbstractEvent
    {
        public PlaySessionModel PlaySessionModel { get; set; }
    }
}
