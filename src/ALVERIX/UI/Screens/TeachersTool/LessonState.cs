/*
 * A state of the teachers' dashboard for a selected lesson. Selection handlers first update the
 * selection held in Context, then switch state with SetState. Set rebuilds the view: it clears the
 * student, puts a single lesson tag in place and shows each student's success rate on the lesson.
 * It then sums the class students' rates per figure and marks exercises with class progress.
 * SumPerParam and ShowLessonPanel are shared with LessonStudentState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using ALVERIX.UI.Screens.TeachersTool.InfoPanel.Views;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.TeachersTool;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;
using Zenject;

namespace ALVERIX.UI.Screens.TeachersTool
{
    /// <summary>
    /// Dashboard state for a selected lesson: the students' success rates on it, its class-wide
    /// figures and its exercises.
    /// </summary>
    public class LessonState : DashboardState
    {
        /// <summary>
        /// Injected by Zenject; it supplies the rates and progress that Set reads.
        /// </summary>
        [Inject] private readonly ITeachersToolDataRepository dataRepository;

        public override void SelectLesson(string lessonId)
        {
            // Clicking the selected lesson again returns to the class view.
            if (Context.SelectedLessonId == lessonId)
            {
                Context.SelectedLessonId = string.Empty;
                Context.SetState<ClassState>();
                return;
            }

            Context.SelectedLessonId = lessonId;
            // Picking a different lesson stays in this state type, with the new id in Context.
            Context.SetState<LessonState>();
        }

        public override void SelectStudent(string studentId)
        {
            // An empty id is the student list's deselect signal; no student is selected here, so
            // it is ignored.
            if (string.IsNullOrEmpty(studentId)) return;
            Context.SelectedStudentId = studentId;
            Context.SetState<LessonStudentState>();
        }

        public override void SelectExercise(ButtonConfig exercise)
        {
            Context.SelectedExercise = exercise;
            Context.SetState<LessonExerciseState>();
        }

        public override void TagClicked(string tagId)
        {
            // Only the lesson tag acts here; other tags are ignored.
            if (tagId != LessonTagId) return;
            Context.SelectedLessonId = string.Empty;
            Context.SetState<ClassState>();
        }

        /// <summary>
        /// async void: the caller gets no task, and Set returns before the panel is filled.
        /// </summary>
        public override async void Set()
        {
            // This view is class-wide, so any student picked before is dropped.
            Context.SelectedStudentId = string.Empty;
            Context.TagManager.ClearAll();
            Context.TagManager.AddTag(LessonTagId, Context.GetLessonShortName());

            Context.StudentList.ShowLessonProgress(Context.SelectedLessonId);

            // Class members' ids, used to keep out rates and progress of students outside the
            // active class.
            var classUserIds = Context.ClassUsers.Select(cu => cu.userUuid).ToList();
            var rates = dataRepository.Data.UserRates
                .Where(ur => ur.lessonId == Context.SelectedLessonId && classUserIds.Contains(ur.studentId));

            // Exercises with progress of any class student get an outline.
            var exercisesWithProgress = dataRepository.GetProgrammeProgress(Context.SelectedProgramme.Id)
                .Where(p => classUserIds.Contains(p.StudentId))
                .SelectMany(p => p.Lessons)
                .Where(l => l.LessonId == Context.SelectedLessonId)
                .SelectMany(l => l.Exercises)
                .Select(e => e.ExerciseId);

            // Example: two students whose "time" values are "10" and "5" give one "time" figure of
            // "15".
            await ShowLessonPanel(Context, SumPerParam(rates), exercisesWithProgress);
        }

        /// <summary>The rates with a number for a value, summed per figure (param) as the info panels show them.</summary>
        internal static IEnumerable<UserRateDTO> SumPerParam(IEnumerable<UserRateDTO> rates)
        {
            // Values that do not parse as numbers are dropped, then the rest are summed per param.
            // Example: "10", "5" and "x" for one param give "15". Parsing and formatting use the
            // current culture.
            return rates
                .Where(ur => double.TryParse(ur.value, out _))
                .GroupBy(ur => ur.param)
                .Select(group => new UserRateDTO { param = group.Key, value = group.Sum(x => Convert.ToDouble(x.value)).ToString() });
        }

        /// <summary>Fills and shows the lesson panel: the figures, and the lesson's exercises with an outline on those with progress.</summary>
        internal static async UniTask ShowLessonPanel(DashboardStateManager context, IEnumerable<UserRateDTO> rates, IEnumerable<string> exercisesWithProgress)
        {
            // Selected before Init, so the panel filled below is the one later shown.
            var infoPanel = context.InfoPanels.Select<LessonInfoPanel>();
            infoPanel.Init(context.GetLessonShortName(), rates);

            // Cleared first, because AddRangeAsync appends and tiles would otherwise pile up.
            infoPanel.ExerciseGrid.Clear();
            // The assessment name is passed only for assessments. A null selected id leaves every
            // tile off.
            await infoPanel.ExerciseGrid.AddRangeAsync(
                context.SelectedLesson.Configuration,
                context.SelectedLesson.IsAssessment ? context.SelectedLesson.ShortName : null,
                null,
                exercisesWithProgress);
            // Set after the tiles exist, because the setter only reaches tiles already in the
            // grid.
            infoPanel.ExerciseGrid.IsInteractable = true;

            context.InfoPanels.Show<LessonInfoPanel>();
        }

        /// <summary>
        /// Nothing to undo when leaving this state.
        /// </summary>
        public override void Unset() { }
    }
}
