/*
 * Defines the common base for the teacher dashboard states, which run against
 * DashboardStateManager as their context and each handle the four kinds of input it forwards.
 */
using ALVERIX.UI.Screens.TeachersTool.InfoPanel.Views;
using ALVERIX.Utils;
// using MelvoRio.CantWaitToLearn.Control;
using MelvoRio.CantWaitToLearn.Exercise;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding;
using MelvoRio.CantWaitToLearn.TeachersTool;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;
using MelvoRio.CantWaitToLearn.User.Services;
using Zenject;
using ALVERIX.UI.Screens.TeachersTool.Header;
// using MelvoRio.CantWaitToLearn.SceneLoading;

namespace ALVERIX.UI.Screens.TeachersTool
{
    public abstract class DashboardState : State<DashboardStateManager>
    {
        /// <summary>
        /// Tag IDs shared by the states: they are passed to the tag manager when tags are added and
        /// compared in TagClicked to decide which state to return to.
        /// </summary>
        protected const string LessonTagId = "lesson";
        protected const string StudentTagId = "student";
        protected const string ExerciseTagId = "exercise";

        public abstract void SelectLesson(string lessonId);
        public abstract void SelectStudent(string studentId);
        public abstract void SelectExercise(ButtonConfig exercise);
        public abstract void TagClicked(string tagId);
    }
}
