using System;
using Syvovo.Events;

namespace MelvoRio.CantWaitToLearn.User.Events
{
    /// <summary>
    /// Dispatched after a user's grade in a programme has been set and saved.
    /// </summary>
    public class UserGradeChangedEvent : AbstractEvent
    {
        public Guid PlayerGuid { get; set; }
        public Programme.Model.Programme Programme { get; set; }
        public int GradeNumber { get; set; }
    }
}
