/*
 * Abstract base for multi-step registration screens whose steps are RegistrationStep objects under
 * stepsContainer. Awake wires the back button. Start creates the history and counter services,
 * lets the subclass mark pre-filled values, builds the step graph through InitializeGraph and then
 * displays currentStep. OnOptionSelected moves forward along the graph, recording history and
 * skipping pre-filled steps. OnBackButtonClicked walks back through the history and leaves the
 * scene once it is empty. Subclasses supply FinishRegistration, the pre-filled checks and count,
 * and the key under which their tutorial state is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _UkraineMath.Scripts.Registration.View;
using _UkraineMath.Scripts.StudentRegistration.Controller;
using _UkraineMath.Scripts.StudentRegistration.Services;
using _UkraineMath.Scripts.StudentRegistration.View;
using Cysharp.Threading.Tasks;
using QuikGraph;
using Syvovo.ScreenTransition;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn;
using MelvoRio.CantWaitToLearn.App;
using MelvoRio.CantWaitToLearn.ChooseContext.Controller;
using MelvoRio.CantWaitToLearn.DownloadMode;
using MelvoRio.CantWaitToLearn.Onboarding;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.RemoteContent;
using MelvoRio.CantWaitToLearn.User.Models;
using MelvoRio.CantWaitToLearn.User.Providers;
using MelvoRio.CantWaitToLearn.User.Services;
using Zenject;
using ALVERIX;
using ALVERIX.Tutorial;
using ALVERIX.Utils;

namespace _UkraineMath.Scripts.Registration.Controller
{
    public abstract class RegistrationProcessController : MonoBehaviour
    {
        [Header("Common")]
        [SerializeField] protected Button backButton;
        [SerializeField] protected Transform stepsContainer;
        [SerializeField] protected TextMeshProUGUI _currentStepText;
        [SerializeField] protected TextMeshProUGUI _totalStepsCountText;
        [SerializeField] protected DataPanel _dataPanel;
        [SerializeField] protected ErrorPanel _errorPanel;
        [SerializeField] protected TutorialController _tutorial;


        protected GraphService<RegistrationStep> graphService;
        protected HistoryService<RegistrationStep> historyService;
        protected CounterService counterService;

        /// <summary>
        /// The step shown now; EnableCurrentStep keeps only this child of stepsContainer active.
        /// </summary>
        protected RegistrationStep currentStep;

        [Inject(Id = LoaderInstances.GlobalLoader)] protected FadeLoaderView globalLoaderView;
        [Inject] protected ZenjectSceneLoader sceneLoader;
        [Inject] protected GameContextController gameContextController;
        [Inject] protected CaregiverLockController caregiverLockController;
        [Inject] protected UserManagementService userManagementService;
        [Inject] protected UserAuthService userAuthService;

        [Inject] protected readonly IRemoteContentService _contentService;
        [Inject] protected readonly ProgrammeLibrary _programmeLibrary;
        [Inject] protected readonly DownloadModeModel _downloadModeModel;
        [Inject] protected AppScreenService _appScreenService;
        [Inject] protected Syvovo.Events.IEventDispatcher _eventDispatcher;
        [Inject] protected IUserDataProvider _userDataProvider;
        [Inject] protected readonly SaveManager saveManager;
        [Inject] protected readonly FrameThrottler _frameThrottler;

        public DataPanel DataPanel => _dataPanel;
        public IRemoteContentService ContentService => _contentService;
        public ProgrammeLibrary ProgrammeLibrary => _programmeLibrary;
        public DownloadModeModel DownloadModeModel => _downloadModeModel;
        public AppScreenService AppScreenService => _appScreenService;
        public Syvovo.Events.IEventDispatcher EventDispatcher => _eventDispatcher;

        /// <summary>
        /// Raised with the restored step after a back move has displayed it; not raised when back
        /// leaves the scene.
        /// </summary>
        public event Action<RegistrationStep> BackButtonClicked;

        /// <summary>
        /// Cast helper; returns null when this controller is not of type T.
        /// </summary>
        public T As<T>() where T : RegistrationProcessController => this as T;

        public void OnOptionSelected(RegistrationStep nextStep)
        {
            // Only the step being left is recorded, so skipped pre-filled steps never enter the
            // history and Back passes over them too.
            historyService.Add(currentStep);

            // Follows the first out-edge while the step is pre-filled and has one. With A -> B
            // (pre-filled) -> C, selecting B shows C, and the counter still advances by one. A
            // pre-filled step with no out-edges is shown as is.
            while (nextStep.IsPreFilled && graphService.GetGraph().OutEdges(nextStep).Any())
            {
                nextStep = graphService.GetGraph().OutEdges(nextStep).First().Target;
            }

            currentStep = nextStep;

            counterService.IncrementStep();

            DisplayCurrentStep();
        }

        public void OnBackButtonClicked()
        {
            if (historyService.HasHistory())
            {
                // Restores the last recorded step, lowers the visible counter and re-displays the
                // step, which re-runs that step's Initialize.
                currentStep = historyService.GetLast();

                counterService.DecrementStep();

                DisplayCurrentStep();
                BackButtonClicked?.Invoke(currentStep);
            }
            else
            {
                MoveToPrevScene();
            }
        }

        public async void MoveToPrevScene()
        {
            // Profiles are read before the loader is shown. With none stored, the user goes to
            // ChooseContext; otherwise the user goes to Accounts.
            Dictionary<Guid, UserProfileData> _profiles = await _userDataProvider.GetAllProfiles();
            await globalLoaderView.ShowAsync();
            if (_profiles.Count == 0)
            {
                await sceneLoader.LoadSceneAsync("ChooseContext");
            }
            else
            {
                await sceneLoader.LoadSceneAsync("Accounts");
            }
        }

        public async UniTask ShowParentalGate(bool canCancel = true)
        {
            var result = await caregiverLockController.RequestLockAndWaitForResult(canCancel: canCancel);
            // Any result other than Correct, including a cancel, is handled as a back press, which
            // leaves the scene when there is no history.
            if (result != CaregiverLockController.LockResult.Correct)
            {
                OnBackButtonClicked();
            }
        }

        public void ShowDataPanel()
        {
            _dataPanel.Show();
        }

        public void HideDataPanel()
        {
            _dataPanel.Hide();
        }

        public void ShowErrorPanel(List<string> validatorErrorMessage)
        {
            // Hiding first closes any panel already open before it is shown with the new message
            // list.
            _errorPanel.Hide();
            _errorPanel.Show(validatorErrorMessage);
        }

        public void HideErrorPanel()
        {
            _errorPanel.Hide();
        }

        public abstract UniTask FinishRegistration();
        protected abstract void CheckPrefilledValues();
        protected abstract int GetPrefilledValuesCount();

        /// <summary>
        /// Persisted through SaveManager under the subclass's TutorialStateKey, so each
        /// registration flow keeps its own tutorial state.
        /// </summary>
        protected TutorialState TutorialState
        {
            get => saveManager.GetEnum<TutorialState>(TutorialStateKey);
            set => saveManager.SetEnum<TutorialState>(TutorialStateKey, value);
        }

        protected async UniTask PlayTutorialIfNeeded()
        {
            // Plays only from NotStarted; recording Complete or Skipped afterwards stops it from
            // playing again.
            if (TutorialState != TutorialState.NotStarted) return;

            _tutorial.Initialize(null);
            // Throttling is turned off while the tutorial plays and is restored in finally, even
            // if PlayTutorial throws.
            _frameThrottler.Enabled = false;
            try
            {
                var isCompleted = await _tutorial.PlayTutorial();
                TutorialState = isCompleted ? TutorialState.Complete : TutorialState.Skipped;
            }
            finally
            {
                _frameThrottler.Enabled = true;
            }
        }

        /// <summary>
        /// Counts the pre-filled steps among those passed; for example, three steps with two
        /// pre-filled yields 2.
        /// </summary>
        protected int CountPrefilled(params RegistrationStep[] steps)
        {
            return steps.Count(step => step.IsPreFilled);
        }

        protected abstract string TutorialStateKey { get; }

        protected virtual void Awake()
        {
            backButton.onClick.AddListener(OnBackButtonClicked);
        }

        protected virtual void Start()
        {
            historyService = new HistoryService<RegistrationStep>();
            counterService = new CounterService();

            // Pre-filled flags are set before InitializeGraph runs. currentStep must be assigned
            // by the time DisplayCurrentStep runs, since EnableCurrentStep dereferences it.
            CheckPrefilledValues();
            InitializeGraph();

            // Forget starts hiding the global loader without waiting for it to finish.
            globalLoaderView.HideAsync(false).Forget();

            DisplayCurrentStep();
        }

        protected virtual void InitializeGraph()
        {
            // Creates an empty graph; an override is the place to add the steps and edges that
            // OnOptionSelected follows.
            graphService = new GraphService<RegistrationStep>();
        }

        protected void DisplayCurrentStep()
        {
            EnableCurrentStep();
            UpdateStepCounter();
        }

        protected void EnableCurrentStep()
        {
            // Every child of stepsContainer is deactivated before the current step is activated
            // and initialized with this controller, so Initialize runs each time a step is shown.
            foreach (Transform step in stepsContainer)
            {
                step.gameObject.SetActive(false);
            }

            currentStep.gameObject.SetActive(true);
            currentStep.Initialize(this);
        }

        protected void UpdateStepCounter()
        {
            _currentStepText.text = counterService.GetCurrentStepIndex().ToString();
        }

        /// <summary>
        /// Returns the first local error message, or the service message when
        /// userManagementService.IsEmailValid answers false. On success the message is empty. The
        /// service is only called for a non-empty, well-formed address.
        /// </summary>
        public async UniTask<(bool IsValid, string Email)> IsEmailValid(string email)
        {
            var result = InputValidator.NotEmpty(email, "Відсутність обов'язкового поля")
                                       .IsEmail("Неправильний формат/тип даних")
                                       .Result();

            if (!result.IsValid)
                return (false, result.ErrorMessages.First());

            if (!await userManagementService.IsEmailValid(email))
                return (false, "Ця електронна адреса вже зареєстрована");

            return (true, string.Empty);
        }
    }
}
