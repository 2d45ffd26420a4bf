/*
 * An AbstractEvent subclass carrying one PlaySessionModel, the session tracked from UNKNOWN to
 * ENDED.
 */
using MelvoRio.CantWaitToLearn.PlaySession.Model;
using Syvovo.Events;

namespace MelvoRio.CantWaitToLearn.PlaySession.Events
{
    public class PlaySessionEndedEvent : AbstractEvent
    {
        public PlaySessionModel PlaySessionModel { get; set; }
    }
}
