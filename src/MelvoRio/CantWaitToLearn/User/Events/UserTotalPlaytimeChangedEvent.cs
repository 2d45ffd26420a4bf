using System;
using Syvovo.Events;

namespace MelvoRio.CantWaitToLearn.User.Events
{
    /// <summary>
    /// Dispatched after an ended play session has been added to a user's total playtime.
    /// </summary>
    public class UserTotalPlaytimeChangedEvent : AbstractEvent
    {
        public Guid PlayerGuid { get; set; }
        public TimeSpan OldPlaytime { get; set; }
        public TimeSpan NewPlaytime { get; set; }
    }
}
