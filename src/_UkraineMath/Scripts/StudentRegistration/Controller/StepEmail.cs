/*
 * A two-phase email step. Each enable shows a question with Agree and Decline. Agree swaps these
 * for the email input and Confirm, and Decline skips ahead to the age step. Confirm awaits the
 * manager's email check, showing its message on the input's hint and outline when the check fails.
 * On success it stores the email in the student form, shows the data panel badge, moves to the age
 * step and signals Confirmed.
 */
using System;
using _UkraineMath.Scripts.StudentRegistration.View;
using Cysharp.Threading.Tasks;

using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.StudentRegistration.Controller
{
    public class StepEmail : StudentRegistrationStep
    {
        public Button Agree;
        public Button Confirm;
        public Button Decline;
        
        [SerializeField] GameObject _stepHeader;
        [SerializeField] GameObject _emailContainer;
        [SerializeField] TMP_InputField _email;
        
        private readonly Subject<Unit> _confirmed = new Subject<Unit>();
        public IObservable<Unit> Confirmed => _confirmed;
        
        public bool HasAgreed { get; private set; }

     
        /// <summary>
        /// Returns true when the email is invalid. It awaits the manager's check and shows the
        /// returned message; otherwise it hides any hint and returns false.
        /// </summary>
        public async UniTask<bool> IsNotValid()
        {
            var (isValid, errorMessage) = await Manager.IsEmailValid(_email.text);
            if (!isValid)
            {
                ShowValidationError(errorMessage);
                return true;
            }
            
            HideValidationError();
            return false;
        }

        public bool NotValid() => IsNotValid().AsTask().Result;


        public override void Initialize(Registration.Controller.RegistrationProcessController manager)
        {
            HasAgreed = false;
            base.Initialize(manager);
        }

        /// <summary>
        /// Needs an Outline on the input and a child named Hint holding a ValidationHint;
        /// Transform.Find returns null otherwise, and these calls then throw.
        /// </summary>
        void ShowValidationError(string message)
        {
            _email.GetComponent<Outline>().effectColor = ValidationSettings.INVALID_OUTLINE_COLOR;
            _email.transform.Find("Hint").GetComponentInChildren<ValidationHint>().SetHeaderText(message);
            _email.transform.Find("Hint").GetComponentInChildren<ValidationHint>().Show();
        }
        
        void HideValidationError()
        {
            _email.transform.Find("Hint").GetComponentInChildren<ValidationHint>().Hide();
            _email.GetComponent<Outline>().effectColor = ValidationSettings.VALID_OUTLINE_COLOR;
        }

        /// <summary>
        /// Each enable resets the view to the question, hiding the email input and Confirm.
        /// </summary>
        void OnEnable()
        {
            _stepHeader.SetActive(true);
            Agree.gameObject.SetActive(true);
            Decline.gameObject.SetActive(true);
            Confirm.gameObject.SetActive(false);
            _emailContainer.SetActive(false);
        }

        void Awake()
        {
            Agree.onClick.AddListener(OnAgreePressed);
            Confirm.onClick.AddListener(OnConfirmPressed);
            // Declining skips email entry and goes to the age step.
            Decline.onClick.AddListener(() => Manager.OnOptionSelected(Manager._stepAge));
        }

        private async void OnConfirmPressed()
        {
            if (await IsNotValid())
                return;
            
            // Reached only after validation passes; the email is stored before moving on and
            // before Confirmed subscribers are notified.
            Manager.StudentForm.Email = _email.text;
            Manager.DataPanel.ShowBadge();
            Manager.OnOptionSelected(Manager._stepAge);
            _confirmed.OnNext(Unit.Default);
        }

        void OnDestroy()
        {
            _confirmed.Dispose();
        }

        private void OnAgreePressed()
        {
            HasAgreed = true;
            Confirm.gameObject.SetActive(true);
            _emailContainer.SetActive(true);
            Agree.gameObject.SetActive(false);
            Decline.gameObject.SetActive(false);
            _stepHeader.SetActive(false);
        }
    }
}
