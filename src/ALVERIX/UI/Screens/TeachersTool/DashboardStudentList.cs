/*
 * Rows are created by Add, and each row's toggle is wired to OnItemToggled. Init stores the
 * progress records and providers that the two show methods read, so it should run before them.
 * Selection is kept exclusive by hand: turning a row on silently turns every other row off.
 * StudentSelected therefore fires once with that row's id, and once with an empty id when a row is
 * turned off. ShowStudentsClassProgress and ShowLessonProgress both find each row's student in the
 * stored progress by id. They fill the row's field and switch its display mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelvoRio.CantWaitToLearn.Exercise;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;

namespace ALVERIX.UI.Screens.TeachersTool
{
    /// <summary>
    /// Numbered list of the class's students with their progress; one student can be selected at a
    /// time, and deselecting raises StudentSelected with an empty id.
    /// </summary>
    public class DashboardStudentList : ListView<DashboardStudentListItem>
    {
        /// <summary>
        /// Starts empty so the show methods find no progress, rather than failing, before Init.
        /// </summary>
        private List<ProgressDataDTO> _progress = new List<ProgressDataDTO>();
        private GradeDataProvider _gradeDataProvider;
        private ExerciseConfigProvider _exerciseConfigProvider;

        public event Action<string> StudentSelected;

        public void Init(IEnumerable<ProgressDataDTO> progress, GradeDataProvider gradeDataProvider,
            ExerciseConfigProvider exerciseConfigProvider)
        {
            _progress = progress.ToList();
            _gradeDataProvider = gradeDataProvider;
            _exerciseConfigProvider = exerciseConfigProvider;
        }

        public override void ClearAll()
        {
            // Listeners are removed before the base destroys the rows, so no closure keeps calling
            // OnItemToggled.
            Items.ForEach(item => item.Toggle.onValueChanged.RemoveAllListeners());
            base.ClearAll();
        }

        /// <summary>
        /// isSeparatorVisible is false for the last row only.
        /// </summary>
        public void Add(string studentId, string studentName, bool isSeparatorVisible)
        {
            var item = CreateItem();
            item.name = studentId;
            item.Init(studentId, studentName);
            // The lambda captures this row, so the handler knows which one changed.
            item.Toggle.onValueChanged.AddListener(isOn => OnItemToggled(item, isOn));
        }

        public void IsToggleEnabled(bool isEnabled)
        {
            // Only blocks user input; the rows' on/off state is unchanged.
            Items.ForEach(item => item.Toggle.interactable = isEnabled);
        }

        public void UnselectAll()
        {
            // Silent, so no StudentSelected event fires.
            Items.ForEach(item => item.Toggle.SetIsOnWithoutNotify(false));
        }

        /// <summary>
        /// Shows per student the number of the last lesson with progress.
        /// </summary>
        public void ShowStudentsClassProgress()
        {
            foreach (var item in Items)
            {
                // Uses the last lesson in the record's list order. A student with no record or no
                // lessons gets an empty string.
                var lastLesson = StudentProgress(item.StudentId)?.Lessons.LastOrDefault();
                // An id missing from the grade data, or a null short name, also gives an empty
                // string.
                item.LessonId = lastLesson != null && _gradeDataProvider.LessonsByLessonId.TryGetValue(lastLesson.LessonId, out var lesson)
                    ? lesson.ShortName ?? string.Empty
                    : string.Empty;
                item.EnableLessonIndexView();
            }
        }

        /// <summary>
        /// Shows per student the success rate on the lesson; null where there is no progress.
        /// </summary>
        public void ShowLessonProgress(string lessonId)
        {
            foreach (var item in Items)
            {
                var lessonProgress = StudentProgress(item.StudentId)?.Lessons.FirstOrDefault(l => l.LessonId == lessonId);
                // Null means the student has no progress on this lesson, as opposed to a rate of
                // 0.
                item.LessonSuccessRate = lessonProgress == null
                    ? (int?)null
                    : LessonProgress.CalculateLessonSuccessRate(lessonProgress, _gradeDataProvider, _exerciseConfigProvider);
                item.ShowSuccessRateView();
            }
        }

        /// <summary>
        /// Linear search; if a student has several records, the first one wins.
        /// </summary>
        private ProgressDataDTO StudentProgress(string studentId)
            => _progress.FirstOrDefault(p => p.StudentId == studentId);

        private void OnItemToggled(DashboardStudentListItem item, bool isOn)
        {
            if (isOn)
            {
                // Turning the others off silently keeps this handler from running for them, so no
                // extra empty-id event fires.
                Items.Where(other => other != item).ToList().ForEach(other => other.Toggle.SetIsOnWithoutNotify(false));
            }
            // Example: turning on row "s1" sends "s1". Turning it off again sends "", which the
            // dashboard states treat as deselecting.
            StudentSelected?.Invoke(isOn ? item.StudentId : string.Empty);
        }
    }
}
