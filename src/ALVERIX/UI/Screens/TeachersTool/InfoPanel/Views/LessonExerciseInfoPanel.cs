/*
 * Shows one exercise of a lesson with a localized title, a number label, an icon fetched
 * asynchronously and a play button. Init sets the title and label at once, then awaits the icon.
 * The exercise is stored only after that await, so the play event carries whatever exercise was
 * stored when the button is clicked. Awake wires the button before any Init runs. The exercise
 * grid is exposed through IExerciseGrid.
 */
using System;
using ALVERIX.UI.Screens.TeachersTool.Activities;
using ALVERIX.UI.Screens.Components.TeachersTool;
using ALVERIX.UI.Screens.TeachersTool.InfoPanel.Views.Components;
using Cysharp.Threading.Tasks;
using Polyglot;
using TMPro;
using MelvoRio.CantWaitToLearn.Grades;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding;

namespace ALVERIX.UI.Screens.TeachersTool.InfoPanel.Views
{
    public class LessonExerciseInfoPanel : InfoPanel, IExerciseGrid
    {
        [SerializeField] private LocalizedTextMeshProUGUI _localizedTitle;
        [SerializeField] private ExerciseGrid _exerciseGrid;
        [SerializeField] private TextMeshProUGUI _exerciseNumberLabel;
        [SerializeField] private Button _playExerciseButton;
        [SerializeField] private Image _exerciseIcon;
        [SerializeField] private ActivityManager _averageActivity;

        private ButtonConfig _exercise;

        public event Action<ButtonConfig> PlayExerciseClicked;

        public ExerciseGrid ExerciseGrid => _exerciseGrid;

        
        public async UniTask Init(ButtonConfig exercise, string lessonShortName, string exerciseNumberKey, GamesPerBuildingImageProvider gamesPerBuildingImageProvider)
        {
            InfoPanelUtils.CreateLocalizedExerciseTitle(_localizedTitle, exercise, lessonShortName, exerciseNumberKey);
            SetExerciseInfo(exercise, lessonShortName, exerciseNumberKey);
            await SetExerciseIconAsync(exercise, gamesPerBuildingImageProvider);
        }
        
        private async UniTask SetExerciseIconAsync(ButtonConfig exercise, GamesPerBuildingImageProvider gamesPerBuildingImageProvider)
        {
            var image = await gamesPerBuildingImageProvider.TryGetItemImage(exercise.ImageId);
            _exerciseIcon.sprite = image;
            // Storing the exercise after the await means a click while the icon is still loading
            // sends the exercise from the previous completed Init.
            _exercise = exercise;
        }
        
        private void SetExerciseInfo(ButtonConfig exercise, string lessonShortName, string exerciseNumberKey)
        {
            // The title helper runs a second time here, this time for its returned string, which
            // becomes the number label text.
            var exerciseTitle = InfoPanelUtils.CreateLocalizedExerciseTitle(_localizedTitle, exercise, lessonShortName, exerciseNumberKey);
            _exerciseNumberLabel.text = exerciseTitle;
        }

        private void Awake()
        {
            // The button is wired once per panel instance, not on each Init, so repeated Init
            // calls add no extra listeners.
            _playExerciseButton.onClick.AddListener(OnPlayExerciseClicked);
        }
        
        private void OnPlayExerciseClicked()
        {
            PlayExerciseClicked?.Invoke(_exercise);
        }
    }
}
