/*
 * Lesson info panel. Init sets the title to the lesson name and fills the activity list through
 * the base panel's SetActivity. The exercise grid is exposed through IExerciseGrid and filled by
 * the caller, as LessonState.ShowLessonPanel does after Init.
 */
using System.Collections.Generic;
using ALVERIX.UI.Screens.Components.TeachersTool;
using ALVERIX.UI.Screens.TeachersTool.Activities;
using ALVERIX.UI.Screens.TeachersTool.InfoPanel.Views.Components;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;
using TMPro;
using UnityEngine;

namespace ALVERIX.UI.Screens.TeachersTool.InfoPanel.Views
{
    /// <summary>
    /// Info panel of a selected lesson: its title, activity figures and exercise grid.
    /// </summary>
    public class LessonInfoPanel : InfoPanel, IExerciseGrid
    {
        [SerializeField] private TextMeshProUGUI _title;
        [SerializeField] private ActivityManager _activity;
        [SerializeField] private ExerciseGrid _exerciseGrid;

        public ExerciseGrid ExerciseGrid => _exerciseGrid;

        public void Init(string lessonName, IEnumerable<UserRateDTO> rates)
        {
            _title.text = lessonName;
            // Rates arrive already summed per figure when they come from
            // LessonState.ShowLessonPanel.
            SetActivity(_activity, rates);
        }
    }
}
