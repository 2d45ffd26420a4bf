/*
 * Where-play step: the toggles enable Next once one is on. Next stores the active toggle's
 * position in the array as a PlayingPlace and then moves to avatar selection.
 */
using System.Linq;
using _UkraineMath.Scripts.Registration.Model;
using _UkraineMath.Scripts.StudentRegistration.Controller;
using ModestTree;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.StudentRegistration.View {
    public class StepWherePlay : StudentRegistrationStep {
        public Button Next;
        public Button Back;
        public ToggleGroup _wherePlayGroup;
        public Toggle[] _toggles;

        private void Awake() {
            Next.onClick.AddListener(OnNextPressed);

            foreach (var toggle in _toggles) {
                toggle.onValueChanged.AddListener(isOn => { SetButtonActive(isOn); });
            }
        }

        private void OnNextPressed() {
            var currentToggle = _wherePlayGroup.ActiveToggles().FirstOrDefault();
            // The cast depends on toggle order matching the enum order; for example, the third
            // toggle becomes PlayingPlace value 2.
            var selected = (PlayingPlace)_toggles.IndexOf(currentToggle);
            Manager.StudentForm.PlayingPlace = selected;
            Manager.OnOptionSelected(Manager._stepAvatarSelection);
        }

        private void SetButtonActive(bool isOn) {
            if (isOn)
                Next.interactable = true;

            // A toggle turning off disables Next only when the group has no active toggle left.
            if (_wherePlayGroup.ActiveToggles().Count() == 0)
                Next.interactable = false;
        }
    }
}
