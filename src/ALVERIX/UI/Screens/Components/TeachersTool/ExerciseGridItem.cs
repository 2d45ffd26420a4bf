/*
 * Builds one selectable exercise tile. InitAsync stores the given config, fills the label with
 * either a localized key or a fixed assessment name, applies the group, outline and starting
 * state, and then awaits an icon lookup. Only after all of that does it subscribe to the toggle.
 * From then on, every toggle change raises ExerciseSelected with the stored config, and OnDestroy
 * removes that listener.
 */
using System;
using Cysharp.Threading.Tasks;
using Polyglot;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding;

namespace ALVERIX.UI.Screens.Components.TeachersTool
{
    public class ExerciseGridItem : MonoBehaviour
    {
        [SerializeField] private Toggle _toggle;
        [SerializeField] private Image _exerciseIcon;
        [SerializeField] private Image _outline;
        [SerializeField] private LocalizedTextMeshProUGUI _exerciseId;

        private ButtonConfig _exercise;

        public event Action<ButtonConfig> ExerciseSelected;

        public bool IsInteractable
        {
            get => _toggle.interactable;
            set => _toggle.interactable = value;
        }
        
        public async UniTask InitAsync(ButtonConfig exercise,
                                       GamesPerBuildingImageProvider gamesPerBuildingImageProvider,
                                       string assessmentName,
                                       ToggleGroup toggleGroup,
                                       bool isOn,
                                       bool showOutline)
        {
            // A missing image provider logs an error and leaves the tile unconfigured: no config
            // is stored, no label is set, and no listener is added, so this tile never raises
            // ExerciseSelected.
            if (gamesPerBuildingImageProvider == null)
            {
                Debug.LogError(new NullReferenceException($"{nameof(gamesPerBuildingImageProvider)} is null."));
                return;
            }
            
            _exercise = exercise;
            // The localizing component stays enabled only when no assessment name is given, which
            // matches the branch below that sets a key instead of raw text.
            _exerciseId.enabled = assessmentName == null;
            _toggle.group = toggleGroup;

            _outline.enabled = showOutline;
            
            // Setting the state without notify means the initial value raises no selection.
            _toggle.SetIsOnWithoutNotify(isOn);
            
            if (isOn)
            {
                // A tile that starts on has its Toggle component disabled, so it stops reacting to
                // clicks.
                _toggle.enabled = false;
            }

            if (assessmentName == null)
            {
                _exerciseId.Key = exercise.DescriptionLocalizationKey + "-student";
            }
            else
            {
                _exerciseId.Text.text = assessmentName;
            }
            
            var sprite = await gamesPerBuildingImageProvider.TryGetItemImage(exercise.ImageId);
            if (sprite)
            {
                _exerciseIcon.sprite = sprite;
            }

            // Subscribing after the awaited icon lookup means selection events begin only once
            // initialisation has finished.
            _toggle.onValueChanged.AddListener(OnToggleValueChanged);
        }
        
        private void OnDestroy()
        {
            _toggle.onValueChanged.RemoveListener(OnToggleValueChanged);
        }

        private void OnToggleValueChanged(bool isOn)
        {
            // The isOn value is ignored, so the stored config is raised for both on and off
            // changes.
            ExerciseSelected?.Invoke(_exercise);
        }
    }
}
