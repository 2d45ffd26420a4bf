using MelvoRio.CantWaitToLearn.Grades;

namespace MelvoRio.CantWaitToLearn.Exercise
{
    /// <summary>
    /// What an exercise was launched for: the exercise, its building, point of interest and lesson.
    /// </summary>
    public class ExerciseLaunchArgs
    {
        public string ExerciseId { get; }
        public string BuildingId { get; }
        public string PoiId { get; }
        public Lesson Lesson { get; }

        public ExerciseLaunchArgs(string exerciseId, string buildingId, string poiId, Lesson lesson)
        {
            ExerciseId = exerciseId;
            BuildingId = buildingId;
            PoiId = poiId;
            Lesson = lesson;
        }
    }
}
