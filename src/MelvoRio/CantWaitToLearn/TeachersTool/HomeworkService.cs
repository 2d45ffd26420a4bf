using System.Linq;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.Gameworld;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;
using MelvoRio.CantWaitToLearn.User.Services;

namespace MelvoRio.CantWaitToLearn.TeachersTool
{
    /// <summary>
    /// The homework the child is doing: the task's lesson, with the exercises already finished.
    /// </summary>
    public class HomeworkService
    {
        public TaskDTO ActiveHomework { get; set; }
        public string[] CompletedExercisesIds { get; private set; } = new string[0];

        private static Lesson HomeworkLesson(TaskDTO homework, IGradeDataProvider gradeDataProvider) =>
            homework?.lessonId != null && gradeDataProvider.LessonsByLessonId.TryGetValue(homework.lessonId, out var lesson) ? lesson : null;

        /// <summary>
        /// Makes the homework active and its lesson's building the current one; false when its
        /// lesson is not in the loaded content.
        /// </summary>
        public UniTask<bool> InitializeHomework(TaskDTO homework, IGradeDataProvider gradeDataProvider, IUserService userService, GameworldData gameworldData)
        {
            var lesson = HomeworkLesson(homework, gradeDataProvider);
            if (lesson == null) return UniTask.FromResult(false);
            ActiveHomework = homework;
            CompletedExercisesIds = lesson.Configuration.Where(b => b.IsCompleted).Select(b => b.ExerciseId).ToArray();
            if (lesson.Building != null) userService.Progress.PlayerCurrentBuilding.Value = lesson.Building.BuildingId;
            return UniTask.FromResult(true);
        }

        public bool IsAllHomeworkExercisesFinished(TaskDTO homework, IGradeDataProvider gradeDataProvider, IUserService userService)
        {
            var lesson = HomeworkLesson(homework, gradeDataProvider);
            return lesson != null && lesson.Configuration.All(b => userService.Progress.GetExerciseProgress(b.ExerciseId)?.IsCompleted == true || b.IsOptional);
        }
    }
}
