/*
 * Runs the password restore flow as step objects under one container, with one step active at a
 * time. Steps call back into it to move to another step and to show or hide errors. They also use
 * it for the remote calls: sending a token to the form's email, checking that token, and
 * submitting the token with the new password. All steps share the single form model created in
 * Start. Finishing and cancelling both return to the Login scene behind the global loader.
 */
using System.Collections.Generic;
using _UkraineMath.Scripts.Login.Model;
using _UkraineMath.Scripts.Login.View.steps;
using _UkraineMath.Scripts.StudentRegistration.Controller;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace _UkraineMath.Scripts.Login.Controller
{
    public class RestorePasswordController : MonoBehaviour
    {
        /// <summary>
        /// Every direct child is treated as a step and deactivated on each switch.
        /// </summary>
        [SerializeField] public Transform stepsContainer;
        [SerializeField] private ErrorPanel _errorPanel;
        [Header("Steps")]
        [SerializeField] public StepEnterEmail _StepEnterEmail;
        [SerializeField] public StepEnterToken _StepEnterToken;
        [SerializeField] public StepEnterNewPassword _StepEnterNewPassword;

        [Inject(Id = MelvoRio.CantWaitToLearn.App.LoaderInstances.GlobalLoader)]
        protected Syvovo.ScreenTransition.FadeLoaderView globalLoaderView;
        [Inject] protected ZenjectSceneLoader sceneLoader;

        [Inject] private MelvoRio.CantWaitToLearn.User.Providers.IRemoteRepository _remoteRepository;

        /// <summary>
        /// The remote calls read Email, Token and Password from this form. Those fields must be set
        /// before SendToken, ValidateToken or Finish runs.
        /// </summary>
        public RestorePasswordFormModel RestorePasswordForm;
        
        private RestorePasswordBaseStep currentStep;

        /// <summary>
        /// The given step is re-initialized every time it is shown.
        /// </summary>
        public void OnOptionSelected(RestorePasswordBaseStep nextStep)
        {
            currentStep = nextStep;
            DisplayCurrentStep();
        }
        
        public void ShowErrorPanel(List<string> validatorErrorMessage)
        {
            _errorPanel.Hide();
            _errorPanel.Show(validatorErrorMessage);
        }
        
        public void HideErrorPanel()
        {
            _errorPanel.Hide();
        }

        public async UniTaskVoid Finish()
        {
            // The Login scene loads only once the server has accepted the reset; otherwise the
            // user stays on this step and sees an error.
            bool resetAccepted = await _remoteRepository.PaswordResetSendReset(RestorePasswordForm.Token, RestorePasswordForm.Password);
            if (!resetAccepted)
            {
                ShowErrorPanel(new List<string> { "Не вдалося змінити пароль. Спробуйте ще раз" });
                return;
            }
            await globalLoaderView.ShowWithDelayAsync(0.1f);
            await sceneLoader.LoadSceneAsync("Login");
        }

        public async void CancelPasswordRestore()
        {
            await globalLoaderView.ShowWithDelayAsync(0.1f);
            await sceneLoader.LoadSceneAsync("Login");
        }

        public async UniTask<bool> SendToken()
        {
            return await _remoteRepository.PaswordResetSendToken(RestorePasswordForm.Email);
        }

        public async UniTask<bool> ValidateToken()
        {
            return await _remoteRepository.PaswordResetIsTokenValid(RestorePasswordForm.Token);
        }

        private void Start()
        {
            // The form is created before the first step is initialized, so steps can use it
            // immediately.
            RestorePasswordForm = new RestorePasswordFormModel();
            
            currentStep = _StepEnterEmail;
            DisplayCurrentStep();

            // The loader hide is fire-and-forget; Start does not wait for it.
            globalLoaderView.HideAsync(false).Forget();
        }
        
        private void DisplayCurrentStep()
        {
            EnableCurrentStep();
        }

        private void EnableCurrentStep()
        {
            // disable steps
            foreach (Transform step in stepsContainer)
            {
                // Only direct children of stepsContainer are deactivated, so a step placed
                // elsewhere would stay active.
                step.gameObject.SetActive(false);
            }
            
            // enable current step
            currentStep.gameObject.SetActive(true);
            // Initialize runs after activation and on every display, so each step's setup must
            // handle repeated calls.
            currentStep.Initialize(this);
        }
    }
}
