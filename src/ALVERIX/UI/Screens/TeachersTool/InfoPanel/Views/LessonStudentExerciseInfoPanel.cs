/*
 * Shows one student on one exercise. Init writes the exercise number into two places: the
 * localized title gets the number key and stays translated. The plain label gets the lesson short
 * name and the number as a fixed string. Two activity lists are then filled through the base
 * panel: one for the lesson figures and one for the averages. The exercise grid is exposed through
 * IExerciseGrid for the caller to fill.
 */
using System.Collections.Generic;
using ALVERIX.UI.Screens.Components.TeachersTool;
using ALVERIX.UI.Screens.TeachersTool.Activities;
using ALVERIX.UI.Screens.TeachersTool.InfoPanel.Views.Components;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;
using Polyglot;
using TMPro;
using UnityEngine;

namespace ALVERIX.UI.Screens.TeachersTool.InfoPanel.Views
{
    /// <summary>
    /// Info panel of one student on one exercise, beside the lesson-wide figures.
    /// </summary>
    public class LessonStudentExerciseInfoPanel : InfoPanel, IExerciseGrid
    {
        [SerializeField] private LocalizedTextMeshProUGUI _localizedTitle;
        [SerializeField] private TextMeshProUGUI _exerciseNumberLabel;
        [SerializeField] private ActivityManager _lessonActivity;
        [SerializeField] private ActivityManager _averageActivity;
        [SerializeField] private ExerciseGrid _exerciseGrid;

        public ExerciseGrid ExerciseGrid => _exerciseGrid;

        public void Init(ButtonConfig exercise, string lessonShortName, string exerciseNumberKey,
            IEnumerable<UserRateDTO> lessonInfo, IEnumerable<UserRateDTO> averageInfo)
        {
            // Example: short name "L3", with a key that localizes to "Exercise 2", gives "L3.
            // Exercise 2" in the label.
            _exerciseNumberLabel.text = InfoPanelUtils.CreateLocalizedExerciseTitle(_localizedTitle, exercise, lessonShortName, exerciseNumberKey);
            SetActivity(_lessonActivity, lessonInfo);
            // Filled separately from the lesson figures above, so each list shows only its own
            // rates.
            SetActivity(_averageActivity, averageInfo);
        }
    }
}
