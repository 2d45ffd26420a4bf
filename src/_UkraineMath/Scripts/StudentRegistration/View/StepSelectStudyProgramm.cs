/*
 * Final study program step: the download panel is initialized together with the step. The back
 * button is locked while game content downloads and unlocked when it finishes. Next copies the
 * panel's enrollments into the form and opens the game-is-ready modal. When that modal hides, it
 * starts the manager's FinishRegistration without awaiting it.
 */
using _UkraineMath.Scripts.Registration.Controller;
using _UkraineMath.Scripts.StudentRegistration.View.SelectStudyProgramm;
using ALVERIX.UI;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.StudentRegistration.View {
    public class StepSelectStudyProgramm : StudentRegistrationStep {
        public Button NextBtn;
        public DownloadContentPanel DownloadContentPanel;

        [SerializeField] private Button _backButton;
        [SerializeField] private ModalViewManager _modalViewManager;
        [SerializeField] private ModalViewData _gameIsReadyModalData;

        /// <summary>
        /// Holds the modal returned by the last Show so that its OnHide can be subscribed.
        /// </summary>
        private ModalView _gameIsReadyModal;

        public override void Initialize(RegistrationProcessController manager) {
            base.Initialize(manager);
            DownloadContentPanel.Initialize();
        }

        private void Awake() {
            DownloadContentPanel.DownloadStarted += OnGameContentDownloadStarted;
            DownloadContentPanel.DownloadFinished += OnGameContentDownloadFinished;
            NextBtn.onClick.AddListener(OnNextBtnPressed);
            _backButton.onClick.AddListener(OnBackButtonClicked);
        }

        private void OnDestroy() {
            DownloadContentPanel.DownloadStarted -= OnGameContentDownloadStarted;
            DownloadContentPanel.DownloadFinished -= OnGameContentDownloadFinished;
            NextBtn.onClick.RemoveListener(OnNextBtnPressed);
            _backButton.onClick.RemoveListener(OnBackButtonClicked);
        }

        private void OnNextBtnPressed() {
            Manager.StudentForm.Enrollments = DownloadContentPanel.Enrollments;
            _gameIsReadyModal = _modalViewManager.Show(_gameIsReadyModalData);
            // Forget runs the UniTask fire-and-forget, so this handler returns at once and
            // registration completes in the background.
            _gameIsReadyModal.OnHide += () => { Manager.FinishRegistration().Forget(); };
        }

        private void OnGameContentDownloadStarted() {
            _backButton.interactable = false;
        }

        private void OnGameContentDownloadFinished() {
            _backButton.interactable = true;
        }

        private void OnBackButtonClicked() {
            // Back only disposes the download panel here; the button is disabled during a
            // download, so this does not interrupt one.
            DownloadContentPanel.Dispose();
        }
    }
}
