/*
 * Builds a class progress chart for one programme. It gathers lessons from the non-demo grades and
 * trims them to start at the class's start lesson. It then counts the class's students and turns
 * their lesson progress into a completion percentage per lesson. Each point gets a short label.
 * Chart point indices map straight to positions in _lessons, and clicks come back out as
 * LessonSelected. Init must run before SelectPoint or GenerateMockedChart, which read _lessons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Polyglot;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Exercise;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;

namespace ALVERIX.UI.Screens.TeachersTool
{
    public class DashboardChart : MonoBehaviour
    {
        [SerializeField] private GraphController _chart;
        
        private List<Lesson> _lessons;

        private GradeDataProvider _gradeDataProvider;
        private ExerciseConfigProvider _exerciseConfigProvider;

        public event Action<Lesson> LessonSelected;

        public void Init(
            string classId,
            TeachersData data,
            Programme selectedProgramme,
            GradeDataProvider gradeDataProvider,
            ExerciseConfigProvider exerciseConfigProvider, 
            string currentTeacherId)
        {
            _gradeDataProvider = gradeDataProvider;
            _exerciseConfigProvider = exerciseConfigProvider;
            
            // Removing the handler first means repeated Init calls leave exactly one subscription.
            _chart.PointClicked -= OnPointClicked;

            // Lesson order follows grade, then building, then lesson; this order fixes each chart
            // point's index.
            var lessons = gradeDataProvider.GetGradesOfProgramme(selectedProgramme)
                .NonDemoGrades
                .Where(g => !g.IsDemoGrade)
                .SelectMany(g => g.Buildings.SelectMany(b => b.Lessons))
                .ToList();
            
            var currentClass = data.Classes.Where(c => c.ClassId == classId).FirstOrDefault();
            
            Lesson currentLesson = null;
            // The start lesson is looked up per programme; if the class has none for this
            // programme, or it is not in the list, the chart starts from the first lesson.
            if (currentClass != null && currentClass.StartFromLessons.Count > 0)
            {
                var startLesson = currentClass.StartFromLessons.FirstOrDefault(sl => sl.ProgrammeId == selectedProgramme.Id);
                if (startLesson != null)
                {
                    currentLesson = lessons.FirstOrDefault(l => l.LessonId == startLesson.LessonId);
                }
            }

            // For example, a start lesson at index 5 of 40 lessons leaves 35 chart points, with
            // point 0 being that start lesson.
            var currentLessonIndex = currentLesson == null ? 0 : lessons.IndexOf(currentLesson);

            var lessonsSinceClassStart = lessons.Skip(currentLessonIndex).ToList(); 
            _lessons = lessonsSinceClassStart;

            // The current teacher is excluded, and as in the class list only members whose user
            // record has role "Student" count towards rates.
            var classStudents = data.ClassesAndUsers
                .Where(cau => cau.classUuid == classId)
                .Where(cau => cau.userUuid != currentTeacherId)
                .Where(cau => data.Users.Any(u => u.uuid == cau.userUuid && u.role == "Student"))
                .Select(cau => cau.userUuid)
                .ToList();

            // Only progress from the counted students and this programme feeds the rates.
            var classProgresses = data.Progress
                .Where(p => classStudents.Contains(p.StudentId))
                .Where(p => p.ProgrammeId == selectedProgramme.Id)
                .ToList();

            // An exception from rate counting or label parsing is logged, no new chart is
            // generated, and the click handler is still attached below.
            try
            {
                var lessonsProgresses = classProgresses.SelectMany(cp => cp.Lessons).ToList();

                var rates = CalculateClassSuccessRates(lessonsSinceClassStart, lessonsProgresses, classStudents.Count);
                GenerateChart(lessonsSinceClassStart, rates);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }

            _chart.PointClicked += OnPointClicked;
        }

        public void GetPointScreenPosition(int x, out Vector2 result)
        {
            _chart.PointToWorldSpace(out result, x);
        }

        public void ClearChartScroll()
        {
            _chart.ClearScroll();
        }

        public void SelectPoint(int index)
        {
            // The index is a position in the trimmed lesson list, matching the chart's x index.
            if (index >= 0 && index < _lessons.Count)
            {
                LessonSelected?.Invoke(_lessons[index]);
            }
            else
            {
                Debug.LogError($"IndexOutOfRangeException: {index}. Lessons count: {_lessons.Count}");
            }
        }

        /// <summary>
        /// Returns one percentage per lesson, in lesson order, matching the lesson list the labels
        /// are built from.
        /// </summary>
        private List<int> CalculateClassSuccessRates(List<Lesson> lessons, List<LessonProgress> lessonsProgresses, int totalClassStudentsCount)
        {
            var successRates = new List<int>();

            foreach (var lesson in lessons)
            {
                var completedLessonsCount = lessonsProgresses
                    .Where(l => l.LessonId == lesson.LessonId)
                    .Count(lessonProgress => LessonProgress.IsLessonCompleted(lessonProgress, _gradeDataProvider,
                                                 _exerciseConfigProvider));

                // The completed count is divided by the student count and truncated, so 7
                // completions among 24 students gives 29.16 and then 29.
                var rate = (int)(((float)completedLessonsCount / totalClassStudentsCount) * 100);
                // Negative results are clamped to 0.
                successRates.Add(Mathf.Max(0, rate));
            }

            return successRates;
        }

        private void GenerateChart(List<Lesson> lessons, List<int> successRates)
        {
            // Assessments are numbered 1, 2, 3 in the order they appear among the shown lessons,
            // not by any number in their title.
            var testLessonsCount = 1;
            var alphabetLetters = "абвгґдеєжзиіїйклмнопрстуфхцчшщьюя".ToCharArray();
            var lessonNumbers = new List<string>();

            for (var i = 0; i < lessons.Count; i++)
            {
                var lessonNumber = 0;
                var phaseNumber = string.Empty;

                var lesson = lessons[i];
                string ln;
                if (lesson.IsAssessment)
                {
                    ln = $"Т{testLessonsCount}";
                    testLessonsCount++;
                }
                else
                {
                    // The number and optional phase are parsed from the localized description; if
                    // parsing fails the label falls back to "0".
                    if (Lesson.TryGetLocalizedTitleRegex(Localization.GetFormat(lesson.DescriptionLocalizationKey), out var lessonNumberString, out var phaseNumberString))
                    {
                        lessonNumber = int.Parse(lessonNumberString);
                        phaseNumber = string.IsNullOrEmpty(phaseNumberString) ? string.Empty : phaseNumberString;
                    }

                    if (string.IsNullOrEmpty(phaseNumber))
                    {
                        ln = $"{lessonNumber}";
                    }
                    else
                    {
                        // Phase 1 maps to the string's first letter and larger phases wrap around
                        // by its length, so lesson 12 phase 2 becomes 12 followed by the second
                        // letter.
                        var phaseLetter = alphabetLetters[(int.Parse(phaseNumber) - 1) % alphabetLetters.Length];
                        ln = $"{lessonNumber}{phaseLetter}";
                    }
                }

                lessonNumbers.Add(ln);
                // The label is written back onto the shared Lesson object, where
                // TaskLessonItemView reads ShortName for assessments.
                lesson.ShortName = ln;
            }

            _chart.GenerateChart(lessonNumbers, successRates);
        }

        public void GenerateMockedChart(List<int> rates)
        {
            // Appends one zero per lesson to the caller's list and draws the chart with it.
            rates.AddRange(Enumerable.Repeat(0, _lessons.Count));
            GenerateChart(_lessons, rates);
        }

        private void OnPointClicked(int index)
        {
            SelectPoint(index);
        }
    }
}
