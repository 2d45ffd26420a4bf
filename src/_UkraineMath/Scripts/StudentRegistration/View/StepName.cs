/*
 * Name step: Next validates the name field, stores it in the form, writes it to the data panel,
 * asks the manager to show that panel and moves to the step asking whether a password is needed.
 * SetName lets other code prefill the field.
 */
using System.Linq;
using _UkraineMath.Scripts.StudentRegistration.Controller;
using _UkraineMath.Scripts.UI.Input;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.StudentRegistration.View {
    public class StepName : StudentRegistrationStep {
        public Button Next;
        public TMP_InputField _nameInput;

        private void Awake() {
            Next.onClick.AddListener(OnNextPressed);
        }

        public void SetName(string name) {
            _nameInput.text = name;
        }

        private void OnNextPressed() {
            if (NotValid())
                return;

            Manager.StudentForm.Name = _nameInput.text;
            Manager.DataPanel.UpdateName(_nameInput.text);
            // Requested here once a name passes validation, after the panel text has been filled
            // in.
            Manager.ShowDataPanel();
            Manager.OnOptionSelected(Manager._stepDoYouNeedPassword);
        }

        public bool NotValid() {
            var result = InputValidator.NotEmpty(_nameInput.text, "Відсутність обов'язкового поля")
                                       .IsWithinLength(2, 65, "Недопустима довжина").Result();

            if (!result.IsValid) {
                _nameInput.GetComponent<Outline>().effectColor = ValidationSettings.INVALID_OUTLINE_COLOR;
                var outputHint = _nameInput.transform.Find("Hint").GetComponentInChildren<ValidationHint>();
                outputHint.SetHeaderText(result.ErrorMessages.First());
                outputHint.Show();
                return true;
            } else {
                _nameInput.transform.Find("Hint").GetComponentInChildren<ValidationHint>().Hide();
                _nameInput.GetComponent<Outline>().effectColor = ValidationSettings.VALID_OUTLINE_COLOR;
            }

            return false;
        }
    }
}
