/*
 * An AbstractEvent subclass whose only payload is a DateTime named At.
 */
using System;
using Syvovo.Events;

namespace MelvoRio.CantWaitToLearn.PlaySession.Events
{
    public class EndPlaySessionEvent : AbstractEvent
    {
        public DateTime At { get; set; }
    }
}
