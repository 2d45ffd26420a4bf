/*
 * A lesson row in the lesson picker that can expand to show a grid of the lesson's exercises. Init
 * stores the lesson and the launch callback, then wires the expand button and the grid's selection
 * event. Picking an exercise in the grid forwards it to that callback. The grid is filled each
 * time the row expands and cleared when it collapses.
 */
using ALVERIX.UI.Screens.Components.TeachersTool;
using Polyglot;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding;
using Cysharp.Threading.Tasks;
using System;

namespace ALVERIX.UI.Screens.TeachersTool {

    public class SelectLessonsListItem : ListViewItem {
        [SerializeField] LocalizedTextMeshProUGUI _localizedName = default;

        [SerializeField] Button _toggleExercisesButton = default;
        [SerializeField] ExerciseGrid _exercises = default;
        [SerializeField] Image _imgTriangle = default;
        
        Func<ButtonConfig, UniTask> _launchExerciseAction;

        bool isExercisesExpanded = false;
        
        public override string SearchKey => _localizedName.Text.text;
        public Lesson Lesson { get; private set; }

        public void Init(Lesson lesson, GamesPerBuildingImageProvider gamesPerBuildingImageProvider,
            Func<ButtonConfig, UniTask> launchExerciseAction) {
            Lesson = lesson;
            _launchExerciseAction = launchExerciseAction;
            
            // With no lesson the row gets no name, button handler or grid setup, so pressing
            // expand does nothing.
            if (lesson == null) {
                Debug.LogWarning("No information on lesson.");
                return;
            }
            _localizedName.Key = lesson.DescriptionLocalizationKey;
            
            _exercises.Init(gamesPerBuildingImageProvider);
            _exercises.ExerciseSelected += OnExerciseSelected;
            _toggleExercisesButton.onClick.AddListener(OnExpandExercisePressed);
        }

        public void OnDestroy() {
            _exercises.ExerciseSelected -= OnExerciseSelected;
            _toggleExercisesButton.onClick.RemoveListener(OnExpandExercisePressed);

            // Explicitly destroys the grid object after unhooking its handlers.
            GameObject.Destroy(_exercises.gameObject);
        }

        async void OnExpandExercisePressed() {
            // The flag flips before the await, so the arrow and grid visibility update only after
            // the grid has finished filling.
            isExercisesExpanded = !isExercisesExpanded;
            
            if (isExercisesExpanded) {
                // Assessments pass their short name to the grid as a mask; other lessons pass
                // null.
                var mask = Lesson.IsAssessment ? Lesson.ShortName : null;
                await _exercises.AddRangeAsync(Lesson.Configuration, mask);
            }
            else {
                _exercises.Clear();
            }

            var rotation_angle = isExercisesExpanded ? 180 : 0;   
            // 180 degrees flips the arrow while expanded; 0 restores it.
            _imgTriangle.transform.rotation = Quaternion.Euler(0, 0, rotation_angle);
            
            _exercises.gameObject.SetActive(isExercisesExpanded);
            // Rebuilds the parent layout at once so neighbouring rows move to fit the new row
            // height.
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent as RectTransform);
        }
        
        void OnExerciseSelected(ButtonConfig exercise) {
            _launchExerciseAction.Invoke(exercise);
        }
    }
}
