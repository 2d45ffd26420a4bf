/*
 * Runs the optional email step of teacher registration by switching between a choice view (Agree,
 * Decline, header) and an input view (email field, Confirm). Confirm awaits the controller's
 * asynchronous email check and marks the field with an outline colour and a hint. Only when the
 * address passes does it store the email in the teacher form, move to avatar selection and signal
 * the Confirmed stream. OnEnable resets to the choice view each time the step is shown.
 */
using System;
using _UkraineMath.Scripts.TeacherRegistration.View;
using Cysharp.Threading.Tasks;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.TeacherRegistration.Controller
{
    /// <summary>
    /// Optional email step: Decline skips to avatar selection, and Agree shows the input for confirmation.
    /// </summary>
    public class StepEmail : TeacherRegistrationStep
    {
        public Button Agree;
        public Button Confirm;
        public Button Decline;
        /// <summary>
        /// Emits once per successful confirmation, after navigation has already been requested; it
        /// is disposed in OnDestroy.
        /// </summary>
        private readonly Subject<Unit> _confirmed = new Subject<Unit>();
        public IObservable<Unit> Confirmed => _confirmed;

        [SerializeField] private GameObject _stepHeader;
        [SerializeField] private GameObject _emailContainer;
        [SerializeField] private TMP_InputField _email;
        /// <summary>
        /// Runs on every activation, so returning to this step hides an input view that was opened
        /// earlier. The Agree check also guards the Confirm and container calls.
        /// </summary>
        private void OnEnable()
        {
            if (Agree != null)
            {
                Agree.gameObject.SetActive(true);
                Confirm.gameObject.SetActive(false);
                _emailContainer.SetActive(false); 
            }

           
            if (Decline != null)
            {
                Decline.gameObject.SetActive(true);
            }
            if (_stepHeader)
            {
              _stepHeader.SetActive(true);  
            }
        }

        private void Awake()
        {
            if (Agree != null)
            {
                Agree.onClick.AddListener(OnAgreePressed );
            }
            
            if (Confirm != null)
            {
                Confirm.onClick.AddListener(OnConfirmPressed);
            }

            if (Decline != null)
            {
                Decline.onClick.AddListener(() =>
                {
                    Manager.OnOptionSelected(Manager._stepAvatarSelection);
                });
            }
        }

        /// <summary>
        /// Async void because it is a button handler; on the early return the step stays in place
        /// with the error visible.
        /// </summary>
        private async void OnConfirmPressed()
        {
            if(await IsNotValid()) return;
            Manager.TeacherForm.Email = _email.text;
            Manager.OnOptionSelected(Manager._stepAvatarSelection);
            // Fires after OnOptionSelected, so subscribers see the step change already requested.
            _confirmed.OnNext(Unit.Default);
        }
        
        private void OnDestroy()
        {
            _confirmed.Dispose();
        }

        private void OnAgreePressed()
        {
            Confirm.gameObject.SetActive(true);
            _emailContainer.SetActive(true); 
            Agree.gameObject.SetActive(false);
            Decline.gameObject.SetActive(false);
            _stepHeader.SetActive(false);
        }

        /// <summary>
        /// Returns true when Manager.IsEmailValid rejects the text and shows its message; otherwise
        /// it clears any shown error and returns false.
        /// </summary>
        public async UniTask<bool> IsNotValid()
        {
            var (isEmailValid, errorMessage) = await Manager.IsEmailValid(_email.text);
            
            if (!isEmailValid)
            {
                ShowValidationError(errorMessage);
                return true;
            }
            
            HideValidationError();
            return false;
        }

        /// <summary>
        /// Expects the input to carry an Outline component and a child named "Hint" with a
        /// ValidationHint beneath it.
        /// </summary>
        private void ShowValidationError(string message)
        {
            _email.GetComponent<Outline>().effectColor = ValidationSettings.INVALID_OUTLINE_COLOR;
            var hint = _email.transform.Find("Hint").GetComponentInChildren<ValidationHint>();
            hint.SetHeaderText(message);
            hint.Show();
        }

        private void HideValidationError()
        {
            _email.transform.Find("Hint").GetComponentInChildren<ValidationHint>().Hide();
            _email.GetComponent<Outline>().effectColor = ValidationSettings.VALID_OUTLINE_COLOR;
        }
    }
}
