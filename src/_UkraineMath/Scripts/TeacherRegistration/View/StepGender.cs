/*
 * Gender step: each of the three buttons stores a fixed key ("gender-male", "gender-female" or
 * "gender-other") in the teacher form, updates the data panel and advances to study programme
 * selection.
 */
using _UkraineMath.Scripts.TeacherRegistration.View;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.TeacherRegistration.View
{
    public class StepGender : TeacherRegistrationStep
    {
        public Button Male;
        public Button Female;
        public Button Other;

        private void Awake()
        {
            Male.onClick.AddListener(OnMalePressed);
            Female.onClick.AddListener(OnFemalePressed);
            Other.onClick.AddListener(OnOtherPressed);
        }

        private void OnFemalePressed()
        {
            SetGender("gender-female");
        }

        private void OnMalePressed()
        {
            SetGender("gender-male");
        }

        private void OnOtherPressed()
        {
            SetGender("gender-other");
        }

        /// <summary>
        /// The form is written first so the data panel shows the stored value, and navigation comes
        /// last.
        /// </summary>
        private void SetGender(string gender)
        {
            Manager.TeacherForm.Gender = gender;
            Manager.DataPanel.UpdateGender(Manager.TeacherForm.Gender);
            Manager.OnOptionSelected(Manager._stepSelectStudyProgramm);
        }
    }
}
