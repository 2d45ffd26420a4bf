/*
 * Final step: the download panel handles choosing and fetching programme content, and the back
 * button is disabled while a download runs. Next copies the panel's enrollments into the teacher
 * form and opens the game-is-ready modal. Hiding that modal starts FinishRegistration without
 * awaiting it.
 */
using _UkraineMath.Scripts.StudentRegistration.View.SelectStudyProgramm;
using _UkraineMath.Scripts.TeacherRegistration.View;
using ALVERIX.UI;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.TeacherRegistration.View
{
    public class StepSelectStudyProgramm : TeacherRegistrationStep
    {
        public Button NextBtn;
        public DownloadContentPanel DownloadContentPanel;

        [SerializeField] private Button _backButton;

        [SerializeField] private ModalViewManager _modalViewManager;
        [SerializeField] private ModalViewData _gameIsReadyModalData;
        private ModalView _gameIsReadyModal;

        public override void Initialize(Registration.Controller.RegistrationProcessController manager)
        {
            base.Initialize(manager);
            
            DownloadContentPanel.Initialize();
        }

        private void Awake()
        {
            DownloadContentPanel.DownloadStarted += OnGameContentDownloadStarted;
            DownloadContentPanel.DownloadFinished += OnGameContentDownloadFinished;   
            NextBtn.onClick.AddListener(OnNextBtnPressed);
            _backButton.onClick.AddListener(OnBackButtonClicked);
        }
        
        /// <summary>
        /// Removes the panel event handlers and button listeners added in Awake.
        /// </summary>
        private void OnDestroy()
        {
            DownloadContentPanel.DownloadStarted -= OnGameContentDownloadStarted;
            DownloadContentPanel.DownloadFinished -= OnGameContentDownloadFinished;
            NextBtn.onClick.RemoveListener(OnNextBtnPressed);
            _backButton.onClick.RemoveListener(OnBackButtonClicked);
        }

        private void OnNextBtnPressed()
        {
            Manager.TeacherForm.Enrollments = DownloadContentPanel.Enrollments;
            _gameIsReadyModal = _modalViewManager.Show(_gameIsReadyModalData);
            _gameIsReadyModal.OnHide += () => Manager.FinishRegistration().Forget();
        }

        /// <summary>
        /// Back stays disabled from DownloadStarted until DownloadFinished, so its Dispose call
        /// can't run mid-download.
        /// </summary>
        private void OnGameContentDownloadStarted() => _backButton.interactable = false;
        private void OnGameContentDownloadFinished() => _backButton.interactable = true;

        private void OnBackButtonClicked()
        {
            // Only disposes the download panel; this handler does not navigate.
            DownloadContentPanel.Dispose();
        }
    }
}
