/*
 * Plain record of one metric: a parameter name and its value for a lesson, student and exercise.
 */
namespace MelvoRio.CantWaitToLearn.TeachersTool.Model
{
    public class MetricDTO
    {
        public string LessonId;
        public string StudentId;
        public string ExerciseId;
        public string Param;
        public string Value;
    }
}
