/*
 * Yes/no step asking whether the teacher wants a password: Agree routes the controller to the
 * password step, and Decline skips to the email step.
 */
using _UkraineMath.Scripts.Registration.View;
using _UkraineMath.Scripts.Registration.Model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using _UkraineMath.Scripts.TeacherRegistration.View;

namespace _UkraineMath.Scripts.TeacherRegistration.Controller
{
    public class StepDoYouNeedPassword : TeacherRegistrationStep
    {
        public Button Agree;
        public Button Decline;

        /// <summary>
        /// Listeners are added once here, so Manager must be set through Initialize before either
        /// button is clicked.
        /// </summary>
        private void Awake()
        {
            Agree.onClick.AddListener(() =>
            {
                Manager.OnOptionSelected(Manager._stepPassword);
            });
            
            Decline.onClick.AddListener(() =>
            {
                Manager.OnOptionSelected(Manager._stepEmail);
            });
        }
    }
}
