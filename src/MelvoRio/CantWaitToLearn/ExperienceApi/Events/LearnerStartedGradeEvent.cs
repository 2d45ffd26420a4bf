using System;
using Syvovo.Events;

namespace MelvoRio.CantWaitToLearn.ExperienceApi.Events
{
    /// <summary>
    /// The learner started a grade of a programme.
    /// </summary>
    public class LearnerStartedGradeEvent : AbstractEvent
    {
        public Guid PlayerGuid { get; set; }
        public Programme.Model.Programme Programme { get; set; }
        public string GradeId { get; set; }
    }
}
