/*
 * A state of the teachers' dashboard for one lesson and one student. Handlers update the selection
 * in Context and switch state with SetState. Deselecting the student returns to the lesson view.
 * Clicking the current lesson again goes to the student-only view. Set adds both tags, shows
 * lesson rates in the list and sums the selected student's rates. The panel is then filled through
 * LessonState's shared helpers, so it has the same layout as the lesson view.
 */
using System.Linq;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.TeachersTool;
using Zenject;

namespace ALVERIX.UI.Screens.TeachersTool
{
    /// <summary>
    /// Dashboard state for a selected lesson and student: the student's figures on the lesson and
    /// the exercises the student has progress on.
    /// </summary>
    public class LessonStudentState : DashboardState
    {
        /// <summary>
        /// Injected by Zenject; it supplies the rates and progress that Set reads.
        /// </summary>
        [Inject] private readonly ITeachersToolDataRepository dataRepository;

        public override void SelectLesson(string lessonId)
        {
            // Clicking the selected lesson again keeps only the student selected.
            if (Context.SelectedLessonId == lessonId)
            {
                Context.SelectedLessonId = string.Empty;
                Context.SetState<StudentState>();
                return;
            }

            Context.SelectedLessonId = lessonId;
            Context.SetState<LessonStudentState>();
        }

        public override void SelectStudent(string studentId)
        {
            // An empty id comes from the student list's deselect, and returns to the lesson-wide
            // view.
            if (string.IsNullOrEmpty(studentId))
            {
                Context.SelectedStudentId = string.Empty;
                Context.SetState<LessonState>();
                return;
            }

            Context.SelectedStudentId = studentId;
            Context.SetState<LessonStudentState>();
        }

        public override void SelectExercise(ButtonConfig exercise)
        {
            Context.SelectedExercise = exercise;
            Context.SetState<LessonStudentExerciseState>();
        }

        /// <summary>
        /// Each tag leaves the level it names: lesson goes to the class view, student to the
        /// lesson view.
        /// </summary>
        public override void TagClicked(string tagId)
        {
            switch (tagId)
            {
                case LessonTagId:
                    // The lesson tag goes straight to the class-wide view.
                    Context.SetState<ClassState>();
                    break;
                case StudentTagId:
                    // The student tag drops only the student and keeps the lesson.
                    Context.SetState<LessonState>();
                    break;
            }
        }

        /// <summary>
        /// async void: the caller gets no task, and Set returns before the panel is filled.
        /// </summary>
        public override async void Set()
        {
            Context.TagManager.ClearAll();
            Context.TagManager.AddTag(LessonTagId, Context.GetLessonShortName());
            // A null name still adds the tag, with empty text.
            Context.TagManager.AddTag(StudentTagId, Context.SelectedStudentName ?? "");

            Context.StudentList.ShowLessonProgress(Context.SelectedLessonId);

            // Filtered to one student, so the sums below are that student's own figures.
            var rates = dataRepository.Data.UserRates
                .Where(ur => ur.studentId == Context.SelectedStudentId && ur.lessonId == Context.SelectedLessonId);

            // Null when the student has no record or no progress on this lesson. AddRangeAsync
            // then outlines no tile.
            var exercisesWithProgress = dataRepository.GetProgrammeProgress(Context.SelectedProgramme.Id)
                .FirstOrDefault(p => p.StudentId == Context.SelectedStudentId)
                ?.Lessons
                .FirstOrDefault(l => l.LessonId == Context.SelectedLessonId)
                ?.Exercises.Select(e => e.ExerciseId);

            await LessonState.ShowLessonPanel(Context, LessonState.SumPerParam(rates), exercisesWithProgress);
        }

        public override void Unset() { }
    }
}
