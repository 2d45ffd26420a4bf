/*
 * Shows one exercise of the selected lesson. Set clears the student selection, adds lesson and
 * exercise tags, initialises the exercise info panel and fills its grid with the lesson's exercise
 * configs. Input moves to other states through the shared context. Picking another exercise
 * reapplies this state, and picking the same lesson again goes back to the class view. A student
 * selection leads to the lesson-student-exercise state.
 */
using ALVERIX.UI.Screens.TeachersTool.InfoPanel.Views.Components;
using System.Linq;
// using MelvoRio.CantWaitToLearn.Control;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.TeachersTool;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;
using MelvoRio.CantWaitToLearn.User.Services;
using Zenject;

namespace ALVERIX.UI.Screens.TeachersTool
{
    public class LessonExerciseState : DashboardState
    {
        [Inject] private readonly IUserService userService;
        [Inject] private readonly ITeachersToolDataRepository dataRepository;


        public override void SelectExercise(ButtonConfig exercise)
        {
            // Picking the exercise that is already selected does nothing; otherwise it is stored
            // and this state type is requested again so the view can reflect the new exercise.
            if (Context.SelectedExercise == exercise) return;

            Context.SelectedExercise = exercise;
            Context.SetState<LessonExerciseState>();
        }

        public override void SelectLesson(string lessonId)
        {
            // Selecting the lesson that is already open acts as a toggle: the lesson is cleared
            // and the view returns to class level.
            if (Context.SelectedLessonId == lessonId)
            {
                Context.SelectedLessonId = string.Empty;
                Context.SetState<ClassState>();
                return;
            }

            Context.SelectedLessonId = lessonId;
            Context.SetState<LessonState>();
        }

        public override void SelectStudent(string studentId)
        {
            Context.SelectedStudentId = studentId;
            Context.SetState<LessonStudentExerciseState>();
        }

        public override void TagClicked(string tagId)
        {
            // The lesson tag leads back to the class view and the exercise tag to the lesson view;
            // any other tag ID is ignored.
            switch (tagId)
            {
                case LessonTagId:
                    Context.SetState<ClassState>();
                    break;
                case ExerciseTagId:
                    Context.SetState<LessonState>();
                    break;
            }
        }


        public override async void Set()
        {
            // The localisation key is read once and used both as the exercise tag's text and for
            // the info panel.
            var exerciseNumber = Context.GetSelectedExerciseNumberLocalizationKey();

            // Setting an empty ID makes the manager clear the student list selection.
            Context.SelectedStudentId = string.Empty;
            Context.TagManager.ClearAll();
            Context.TagManager.AddTag(LessonTagId, Context.GetLessonShortName(), false);
            Context.TagManager.AddTag(ExerciseTagId, exerciseNumber, true, addIcon: "Бульбашка ");

            var infoPanel = Context.InfoPanels.Select<InfoPanel.Views.LessonExerciseInfoPanel>();
            await infoPanel.Init(
                Context.SelectedExercise,
                Context.SelectedLesson.ShortName,
                exerciseNumber,
                Context.GamesPerBuildingImageProvider
            );

            // ExerciseConfigs of the lesson
            var exerciseConfigs = Context.SelectedLesson.Configuration;

            // Name of the Assessment if this is an Assessment Lesson, otherwise null
            var assessmentName = Context.SelectedLesson.IsAssessment
                ? Context.SelectedLesson.ShortName
                : null;

            var exerciseProgress = dataRepository.GetProgrammeProgress(Context.SelectedProgramme.Id);
            // Gathers the progress entries for the selected lesson across every programme progress
            // record returned for the selected programme.
            var lessonProgress = exerciseProgress
                .SelectMany(pp => pp.Lessons)
                .Where(lp => lp.LessonId == Context.SelectedLessonId)
                .ToList();

            // Collects the ExerciseId of every exercise entry in those lesson progress records;
            // these are what the grid receives as its last argument.
            var studentIds = lessonProgress?.SelectMany(lp => lp.Exercises).Select(ep => ep.ExerciseId);

            // If all students that should have progress for this lesson do not have progress -> Don't apply the studentIds
            // In this case we're not going to show Student dots unless we loop over every student and find their progress one by one
            if (lessonProgress.Count < Context.ClassStudents?.ToList().Count)
            {
                // When there are fewer lesson progress entries than class students, e.g. 3 entries
                // for 5 students, null is passed to the grid instead of the collected IDs.
                studentIds = null;
            }

            // Display Exercises according to StudentIds
            infoPanel.ExerciseGrid.Clear();
            // The grid is cleared before the awaited fill so entries from a previous exercise do
            // not remain, and it is made interactable only after the fill completes.
            await infoPanel.ExerciseGrid.AddRangeAsync(
                exerciseConfigs,
                assessmentName,
                Context.SelectedExercise.ExerciseId,
                studentIds
            );
            infoPanel.ExerciseGrid.IsInteractable = true;

            Context.InfoPanels.Show<InfoPanel.Views.LessonExerciseInfoPanel>();
        }

        public override void Unset() { }
    }
}
