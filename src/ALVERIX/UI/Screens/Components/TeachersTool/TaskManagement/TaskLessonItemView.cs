/*
 * Shows a lesson's localized name and a grid of its exercises, and forwards the exercise picked in
 * the grid to the launch callback it was given. Assessment lessons also pass their short name to
 * the grid; other lessons pass null.
 */
using System;
using Coffee.UIExtensions;
using Cysharp.Threading.Tasks;
using Polyglot;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Exercise;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding;

namespace ALVERIX.UI.Screens.Components.TeachersTool.TaskManagement
{
    public class TaskLessonItemView : MonoBehaviour
    {
        [SerializeField] private LocalizedTextMeshProUGUI _localizedName;
        [SerializeField] private ExerciseGrid _exercisesGrid;

        private Func<ButtonConfig, UniTask> _launchExerciseAction;

        public async UniTask InitAsync(Lesson lesson,
            GamesPerBuildingImageProvider gamesPerBuildingImageProvider,
            Func<ButtonConfig, UniTask> launchExerciseAction)
        {
            _localizedName.Key = lesson.DescriptionLocalizationKey;
            _launchExerciseAction = launchExerciseAction;

            _exercisesGrid.Init(gamesPerBuildingImageProvider);
            var shortName = lesson.IsAssessment ? lesson.ShortName : null;
            await _exercisesGrid.AddRangeAsync(lesson.Configuration, shortName);

            // Subscribes only after the grid has been filled.
            _exercisesGrid.ExerciseSelected += OnExerciseSelected;
        }

        private void OnExerciseSelected(ButtonConfig exercise)
        {
            // The returned UniTask is discarded, so the launch runs without this view waiting for
            // it.
            _launchExerciseAction.Invoke(exercise);
        }
    }
}
