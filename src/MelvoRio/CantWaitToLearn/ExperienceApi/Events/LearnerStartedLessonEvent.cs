using Syvovo.Events;

namespace MelvoRio.CantWaitToLearn.ExperienceApi.Events
{
    /// <summary>
    /// The learner started a lesson for the first time.
    /// </summary>
    public class LearnerStartedLessonEvent : AbstractEvent
    {
        public string LessonId { get; set; }
        public string LessonType { get; set; }
        public string BuildingId { get; set; }
        public string GradeId { get; set; }
    }
}
