/*
 * Drives the teacher dashboard view for one lesson, one student and one exercise at once. The
 * Select and TagClicked handlers update the shared selection on Context and switch to a wider or
 * narrower dashboard state. Set rebuilds the breadcrumb tags and the info panel from that
 * selection. It computes two statistic lists from the repository's user rates, one scoped to the
 * selected exercise and one to the whole lesson, then fills the exercise grid asynchronously and
 * shows the panel only after the grid is filled.
 */
using System.Collections.Generic;
using System.Linq;
using ALVERIX.UI.Screens.TeachersTool.InfoPanel.Views;
using MelvoRio.CantWaitToLearn.Exercise;
using MelvoRio.CantWaitToLearn.Exercise.Model;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.TeachersTool;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;
using MelvoRio.CantWaitToLearn.User.Services;
using Zenject;

namespace ALVERIX.UI.Screens.TeachersTool
{
    public class LessonStudentExerciseState : DashboardState
    {
        /// <summary>
        /// Zenject fills these injected fields; the repository supplies both the user rates used
        /// for statistics and the per-student programme progress used to mark exercises in the
        /// grid.
        /// </summary>
        [Inject] readonly ITeachersToolDataRepository dataRepository;
        [Inject] readonly ExerciseConfigProvider _exerciseConfigProvider;
        [Inject] readonly IUserService _userService;

        public override void SelectExercise(ButtonConfig exercise)
        {
            // Choosing the exercise already shown is ignored, so the panel is not rebuilt when
            // nothing changed.
            if (Context.SelectedExercise == exercise)
            {
                return;
            }
            Context.SelectedExercise = exercise;
            // Stays in the same state type but requests it again, so the newly chosen exercise is
            // picked up.
            Context.SetState<LessonStudentExerciseState>();
        }

        public override void SelectLesson(string lessonId)
        {
            // Clicking the current lesson toggles it off and falls back to the class overview.
            if (Context.SelectedLessonId == lessonId)
            {
                Context.SelectedLessonId = string.Empty;
                Context.SetState<ClassState>();
                return;
            }
            // The exercise is cleared because it belongs to the previous lesson; the student
            // selection is kept, so the view becomes lesson plus student.
            Context.SelectedExercise = null;
            Context.SelectedLessonId = lessonId;
            Context.SetState<LessonStudentState>();
        }

        public override void SelectStudent(string studentId)
        {
            // An empty id means the student was deselected; the lesson and exercise stay selected.
            if (studentId == string.Empty)
            {
                Context.SelectedStudentId = string.Empty;
                Context.SetState<LessonExerciseState>();
            }
            else
            {
                Context.SelectedStudentId = studentId;
                Context.SetState<LessonStudentExerciseState>();
            }
            
        }

        public override void TagClicked(string tagId)
        {
            // Each tag removes its own level of the selection path: lesson returns to the class,
            // student leaves lesson plus exercise, exercise leaves lesson plus student. Any other
            // id does nothing.
            switch (tagId)
            {
                case LessonTagId:
                    {
                        Context.SetState<ClassState>();
                        break;
                    }
                case StudentTagId:
                    {
                        Context.SetState<LessonExerciseState>();
                        break;
                    }
                case ExerciseTagId:
                    {
                        Context.SetState<LessonStudentState>();
                        break;
                    }
            }
        }

        public override async void Set()
        {
            // Fetched once because both the exercise tag and the info panel show it.
            var exerciseNumber = Context.GetSelectedExerciseNumberLocalizationKey();

            // Tags are cleared first so entering this state again does not stack duplicate tags.
            Context.TagManager.ClearAll();
            Context.TagManager.AddTag(LessonTagId, Context.GetLessonShortName());
            Context.TagManager.AddTag(StudentTagId, Context.SelectedStudentName ?? "");
            Context.TagManager.AddTag(ExerciseTagId, exerciseNumber, true, "Бульбашка ");

            var lessonInfo = PrepareLessonInfo();

            // SelectedExercise is dereferenced here without a check, so this state expects an
            // exercise to be chosen before Set runs.
            var averageInfo = PrepareAverageInfo(Context.SelectedExercise.ExerciseId);

            var infoPanel = Context.InfoPanels
                .Select<LessonStudentExerciseInfoPanel>();

            infoPanel.Init(Context.SelectedExercise, Context.SelectedLesson.ShortName, exerciseNumber, lessonInfo, averageInfo);

            var exercises = Context.SelectedLesson.Configuration;

            // Only assessment lessons pass a subtitle to the grid; other lessons pass null.
            string subtitle = Context.SelectedLesson.IsAssessment ? Context.SelectedLesson.ShortName : null;

            infoPanel.ExerciseGrid.Clear();

            // Walks programme progress to this student's entry and then to the selected lesson; if
            // either is absent the result is null, so exercisesData reaches the grid as null.
            var studentProgress = dataRepository.GetProgrammeProgress(Context.SelectedProgramme.Id)
                .FirstOrDefault(p => p.StudentId == Context.SelectedStudentId)
                ?.Lessons
                .FirstOrDefault(l => l.LessonId == Context.SelectedLessonId);

            var exercisesData = studentProgress?.Exercises.Select(e => e.ExerciseId);

            await infoPanel.ExerciseGrid.AddRangeAsync(exercises, subtitle, Context.SelectedExercise?.ExerciseId, exercisesData);

            // The grid is enabled only once the awaited fill has finished.
            infoPanel.ExerciseGrid.IsInteractable = true;

            Context.InfoPanels.Show<LessonStudentExerciseInfoPanel>();
        }
        /// <summary>
        /// Builds lesson-wide figures for the selected student: mistake count, plus finished and
        /// finished-on-first-try as "n/total" strings.
        /// </summary>
        private List<UserRateDTO> PrepareAverageInfo(string exerciseId)
        {
            List<UserRateDTO> cmpPartList = new List<UserRateDTO>();

            // A deferred query; each count below re-filters it, and it holds only the selected
            // student's rows.
            var studentRates = dataRepository.Data.UserRates.Where(ur => ur.studentId == Context.SelectedStudentId);

            var mistakesCount = studentRates.
                Where(rate => rate.param == "mistake" &&
                rate.lessonId == Context.SelectedLessonId).
                Count();

            // Since studentRates holds one student's rows, grouping by student yields 0 or 1, so
            // "finished" reads like "1/20" or "0/20".
            var finishedCount = studentRates.
                Where(rate => rate.param == "completed bubble" &&
                rate.lessonId == Context.SelectedLessonId).
                GroupBy(rate => rate.studentId).Count();

            // Counts distinct students in the active class (the class list's filter), excluding
            // the signed-in profile. It is the denominator of the ratios below; for example, 3
            // finished out of 20 students gives "3/20".
            var totalCount = Context.ClassStudents.
                Where(cau => cau.userUuid != _userService.Profile.PlayerGuid.ToString()).GroupBy(item => item.userUuid).Count();

            // mistakesCount is a captured local, not a per-row field: with any mistake in the
            // lesson this count is 0, with none it equals finishedCount.
            var finishedFirstCount = studentRates.
                Where(rate => rate.param == "completed bubble" && mistakesCount == 0 &&
                rate.lessonId == Context.SelectedLessonId).
                GroupBy(rate => rate.studentId).Count();

            cmpPartList.Add(new UserRateDTO() { lessonId = Context.SelectedLessonId, param = "mistake", value = mistakesCount.ToString() });
            cmpPartList.Add(new UserRateDTO() { lessonId = Context.SelectedLessonId, param = "finished", value = finishedCount.ToString() + "/" + totalCount.ToString() });
            cmpPartList.Add(new UserRateDTO() { lessonId = Context.SelectedLessonId, param = "finished_first_try", value = finishedFirstCount.ToString() + "/" + totalCount.ToString() });

            return cmpPartList;
        }

        /// <summary>
        /// Builds the same figures scoped to the selected exercise, plus its interaction count,
        /// with the finished values shown as yes or no words rather than ratios.
        /// </summary>
        private List<UserRateDTO> PrepareLessonInfo()
        {
            List<UserRateDTO> cmpPartList = new List<UserRateDTO>();
            // The config is cast to OrderedExerciseConfig because the interaction count below
            // comes from its Interactions array.
            OrderedExerciseConfig exercise = _exerciseConfigProvider.GetExerciseConfig(Context.SelectedExercise.ExerciseId) as OrderedExerciseConfig;

            var studentRates = dataRepository.Data.UserRates.Where(ur => ur.studentId == Context.SelectedStudentId);

            var mistakesCount = studentRates.
                Where(rate => rate.param == "mistake" &&
                rate.exerciseId == Context.SelectedExercise.ExerciseId).
                Count();

            var finishedCount = studentRates.
                Where(rate => rate.param == "completed bubble" &&
                rate.exerciseId == Context.SelectedExercise.ExerciseId).
                GroupBy(rate => rate.studentId).Count();

            // As in the lesson version, the captured mistakesCount makes this 0 whenever the
            // student has any mistake on this exercise.
            var finishedFirstCount = studentRates.
                Where(rate => rate.param == "completed bubble" && mistakesCount == 0 &&
                rate.exerciseId == Context.SelectedExercise.ExerciseId).
                GroupBy(rate => rate.studentId).Count();

            cmpPartList.Add(new UserRateDTO() { lessonId = Context.SelectedLessonId, param = "interactions", value = exercise.Interactions.Length.ToString() });
            cmpPartList.Add(new UserRateDTO() { lessonId = Context.SelectedLessonId, param = "mistake", value = mistakesCount.ToString() });
            // A non-zero count becomes the affirmative word and zero the negative one.
            cmpPartList.Add(new UserRateDTO() { lessonId = Context.SelectedLessonId, param = "finished", value = finishedCount > 0 ? "Так" : "Ні" });
            cmpPartList.Add(new UserRateDTO() { lessonId = Context.SelectedLessonId, param = "finished_first_try", value = finishedFirstCount > 0 ? "Так" : "Ні" });

            return cmpPartList;
        }

        /// <summary>
        /// Leaving this state tears nothing down; its own Set clears the tags and the grid before
        /// rebuilding them.
        /// </summary>
        public override void Unset()
        {

        }
    }
}
