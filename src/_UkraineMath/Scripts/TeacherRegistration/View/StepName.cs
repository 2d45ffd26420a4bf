/*
 * Name step: Next validates the input, then saves the name to the form. It then shows the name in
 * the data panel, makes the panel visible and advances to the password step.
 */
using System.Linq;
using TMPro;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.TeacherRegistration.View
{
    public class StepName : TeacherRegistrationStep
    {
        public Button Next;
        public TMP_InputField _nameInput;

        private void Awake()
        {
            Next.onClick.AddListener(OnNextPressed);
        }

        private void OnNextPressed()
        {
            if (NotValid()) return;
            Manager.TeacherForm.Name = _nameInput.text;
            Manager.DataPanel.UpdateName(_nameInput.text);
            Manager.ShowDataPanel();
            Manager.OnOptionSelected(Manager._stepPassword);
        }

        /// <summary>
        /// Returns true when the name is empty or fails the 2–65 length rule, and it puts the first
        /// error message in the field's hint with the invalid outline colour. Otherwise it hides
        /// the hint and restores the valid outline.
        /// </summary>
        public bool NotValid()
        {
            var result = InputValidator
                .NotEmpty(_nameInput.text, "Заповніть ім'я")
                .IsWithinLength(2, 65, "Закоротке або задовге ім'я")
                .Result();

            if (!result.IsValid)
            {
                _nameInput.GetComponent<Outline>().effectColor = ValidationSettings.INVALID_OUTLINE_COLOR;
                // Expects a child named "Hint" holding a ValidationHint under the input.
                var hint = _nameInput.transform.Find("Hint").GetComponentInChildren<ValidationHint>();
                hint.SetHeaderText(result.ErrorMessages.First());
                hint.Show();
                return true;
            }
            else
            {
                _nameInput.transform.Find("Hint").GetComponentInChildren<ValidationHint>().Hide();
                _nameInput.GetComponent<Outline>().effectColor = ValidationSettings.VALID_OUTLINE_COLOR;
            }


            return false;
        }
    }
}
