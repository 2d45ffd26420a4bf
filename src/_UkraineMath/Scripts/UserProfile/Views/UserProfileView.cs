/*
 * Displays a user's profile and turns its UI input into calls on a UserProfileController. Callers
 * fill the screen through the properties, SetRole, SetAvatarByIndex and SetProgrammes. Init must
 * run first: it injects dependencies, stores the controller and attaches handlers to every
 * dropdown, toggle, button and panel event. OnDestroy detaches those handlers. Changing a
 * programme's grade takes two steps. A programme panel's button opens the download content panel
 * on that programme's tab and remembers the programme id. The panel's proceed button then applies
 * the starting grade chosen there.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Polyglot;
using Syvovo.ScreenTransition;
using BetterUnityDropdown;
using _UkraineMath.Scripts.StudentRegistration.View.SelectStudyProgramm;
using _UkraineMath.Scripts.UserProfile.Controller;
using _UkraineMath.Scripts.UserProfile.View;
using MelvoRio.CantWaitToLearn.App;
using MelvoRio.CantWaitToLearn.DownloadMode;
using MelvoRio.CantWaitToLearn.RemoveContent;
using MelvoRio.CantWaitToLearn.User.Controllers;
using Zenject;

namespace _UkraineMath.Scripts.UserProfile.Views
{
    public class UserProfileView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _username;
        [SerializeField]
        private TextMeshProUGUI _mathInfo;
        [SerializeField]
        private TextMeshProUGUI _readingInfo;
        [SerializeField]
        private TextMeshProUGUI _totalTimePlayed;
        [SerializeField]
        private TextMeshProUGUI _totalProgressLabel;
        [SerializeField]
        private TextMeshProUGUI _emailLabel;
        [SerializeField]
        private LocalizedTextMeshProUGUI _age;
        [SerializeField]
        private LocalizedTextMeshProUGUI _grade;
        [SerializeField]
        private LocalizedTextMeshProUGUI _totalInfo;
        [SerializeField]
        private Toggle _showTotalInfoTab;
        [SerializeField]
        private Toggle _showMathInfoTab;
        [SerializeField]
        private Toggle _showReadingInfoTab;
        [SerializeField]
        private Image _avatar;
        [SerializeField]
        private Image _totalProgressImage;
        [SerializeField]
        private DropdownUserId _userIdDropdown;
        [SerializeField]
        private BetterDropdown _profileSettingsDropdown;
        [SerializeField]
        private Button _okButton;
        [SerializeField]
        private UserProfileDeleteConfirmation _deleteConfirmation;
        [SerializeField]
        private RectTransform _programmesPanelContainer;
        [SerializeField]
        private ProgrammePanel _programmePanelPrefab;
        [SerializeField]
        private DownloadContentPanel _downloadContentPanel;
        [SerializeField]
        private Button _downloadModeBtn;

        /// <summary>
        /// Filled by injection, then replaced in Init by the container passed in, which
        /// SetProgrammes gives to each new panel.
        /// </summary>
        [Inject]
        private DiContainer _diContainer;
        [Inject]
        private LaunchDownloadModeCommand.Factory launchDownloadModeFactory;
        [Inject]
        private DownloadModeModel downloadModeModel;
        [Inject]
        private LaunchRemoveContentFlowCommand.Factory launchRemoveContentFlowFactory;
        /// <summary>
        /// The shared loader selected by the GlobalLoader id; the download-mode flow hides it after
        /// content removal.
        /// </summary>
        [Inject(Id = LoaderInstances.GlobalLoader)]
        private FadeLoaderView globalLoaderView;

        /// <summary>
        /// Panels this view instantiated. SetProgrammes rebuilds the list, OnDestroy unsubscribes
        /// from each entry, and the proceed handler searches it by programme id.
        /// </summary>
        private readonly List<ProgrammePanel> _programmePanels = new List<ProgrammePanel>();
        
        private UserProfileController _controller;
        /// <summary>
        /// Set by OnChangeProgrammeGradeClicked and read by OnProceedToChangeGradeButtonClicked, so
        /// a programme's grade button must be clicked before proceed can apply a grade.
        /// </summary>
        private string _activeProgrammeForGradeChange;

        #region Public Properties

        public string Username
        {
            get => _username.text;
            set => _username.text = value;
        }

        public string Email
        {
            get => _emailLabel.text;
            set => _emailLabel.text = value;
        }

        public string Age
        {
            // Returns the localization key, not the rendered text; the setter only supplies the
            // parameter inserted into that key's text.
            get => _age.Key;
            set => _age.SetParameters(value);
        }

        public string Grade
        {
            get => _grade.Key;
            set => _grade.SetParameters(value);
        }

        public string TotalTimePlayed
        {
            get => _totalTimePlayed.text;
            set => _totalTimePlayed.text = value;
        }

        public string MathInfo
        {
            get => _mathInfo.text;
            set => _mathInfo.text = value;
        }

        public string ReadingInfo
        {
            get => _readingInfo.text;
            set => _readingInfo.text = value;
        }

        /// <summary>
        /// Expects a fraction, with 1 meaning complete. For example, 0.5 fills half the image and
        /// sets the label to "50%".
        /// </summary>
        public float TotalProgress
        {
            get => _totalProgressImage.fillAmount;
            set
            {
                _totalProgressImage.fillAmount = value;
                _totalProgressLabel.text = $"{value * 100}%";
            }
        }

        public void SetTotalInfoParameters(params object[] parameters)
        {
            _totalInfo.SetParameters(parameters);
        }

        public void SetAvatarByIndex(Sprite avatar)
        {
            _avatar.sprite = avatar;
            // A null sprite hides the image completely instead of leaving an empty graphic
            // visible.
            _avatar.enabled = (avatar != null);
        }
        #endregion Public Properties

        public void SetRole(bool isTeacher)
        {
            _deleteConfirmation.SetDeleteWarningText(isTeacher);
        }

        public void Init(UserProfileController controller, DiContainer diContainer)
        {
            // Injects this view's [Inject] fields from the given container, since the view
            // receives its dependencies here rather than at creation.
            diContainer.Inject(this);
            _diContainer = diContainer;
            
            _controller = controller;
            _userIdDropdown.Init(controller.UserInvitationCode);
            // Hides the panel's tab bar, so the programme shown is the one chosen by SelectTab
            // when a grade-change button is clicked.
            _downloadContentPanel.Initialize();
            _downloadContentPanel.IsTabBarVisible = false;

            _userIdDropdown.OnValueChanged += OnUserIdDropdownChanged;
            _profileSettingsDropdown.OnValueChanged += OnProfileSettingsDropdownChanged;
            _deleteConfirmation.OnDeleteConfirm += OnDeleteConfirmed;
            // The toggle's new state is passed straight to SetActive, so switching it on shows the
            // label's parent container and switching it off hides it.
            _showTotalInfoTab.onValueChanged.AddListener(_totalInfo.transform.parent.gameObject.SetActive);
            _showMathInfoTab.onValueChanged.AddListener(_mathInfo.transform.parent.gameObject.SetActive);
            _showReadingInfoTab.onValueChanged.AddListener(_readingInfo.transform.parent.gameObject.SetActive);
            _okButton.onClick.AddListener(OnOkButtonClicked);
            _downloadContentPanel.ProceedButtonClicked += OnProceedToChangeGradeButtonClicked;
            _downloadModeBtn.onClick.AddListener(OnEditDownloadMode);
        }

        public void SetProgrammes(List<ProgrammeEnrollment> enrollments)
        {
            // Destroys any panels from an earlier call before rebuilding, so calling this again
            // replaces the list instead of appending to it. An empty list leaves the container
            // with no panels.
            _programmePanels.ForEach(p => Destroy(p.gameObject));
            _programmePanels.Clear();

            foreach (ProgrammeEnrollment enrollment in enrollments)
            {
                ProgrammePanel programmePanel = Instantiate(_programmePanelPrefab, _programmesPanelContainer);
                programmePanel.Init(enrollment, _diContainer);
                // Each panel reports its programme id through this event, which starts the
                // grade-change flow.
                programmePanel.ChangeGradeButtonClicked += OnChangeProgrammeGradeClicked;
                _programmePanels.Add(programmePanel);
            }
        }

        private void OnDestroy()
        {
            _userIdDropdown.OnValueChanged -= OnUserIdDropdownChanged;
            _profileSettingsDropdown.OnValueChanged -= OnProfileSettingsDropdownChanged;
            _deleteConfirmation.OnDeleteConfirm -= OnDeleteConfirmed;
            _showTotalInfoTab.onValueChanged.RemoveAllListeners();
            _showMathInfoTab.onValueChanged.RemoveAllListeners();
            _showReadingInfoTab.onValueChanged.RemoveAllListeners();
            _okButton.onClick.RemoveAllListeners();
            foreach (ProgrammePanel programmePanel in _programmePanels)
            {
                programmePanel.ChangeGradeButtonClicked -= OnChangeProgrammeGradeClicked;
            }
            _downloadContentPanel.ProceedButtonClicked -= OnProceedToChangeGradeButtonClicked;
            _downloadModeBtn.onClick.RemoveListener(OnEditDownloadMode);
        }

        private void OnOkButtonClicked()
        {
            _controller.OnOkButtonClicked();
        }

        private void OnProfileSettingsDropdownChanged(int index)
        {
            // Resets the displayed caption so the dropdown behaves as an action menu. Indices 0 to
            // 3 map to edit, add, delete and change password, and any other index does nothing.
            _profileSettingsDropdown.SetDefaultText();
            switch (index)
            {
                case 0:
                    _controller.EditProfile();
                    break;
                case 1:
                    _controller.AddProfile();
                    break;
                case 2:
                    // Delete only opens the confirmation. The profile is deleted when the
                    // confirmation raises OnDeleteConfirm, which reaches OnDeleteConfirmed.
                    _deleteConfirmation.gameObject.SetActive(true);
                    break;
                case 3:
                    _controller.ChangePassword();
                    break;
            }
        }

        private void OnUserIdDropdownChanged(int index)
        {
            // The selected index is ignored; any choice resets the caption and asks the controller
            // to show the user id.
            _userIdDropdown.SetDefaultText();
            _controller.ShowUserId();
        }

        private void OnDeleteConfirmed()
        {
            _controller.DeleteProfile();
        }
        
        private void OnChangeProgrammeGradeClicked(string programmeId)
        {
            // Remembers the programme so the later proceed click knows which grade to read.
            _activeProgrammeForGradeChange = programmeId;
            _downloadContentPanel.gameObject.SetActive(true);
            _downloadContentPanel.SelectTab(programmeId);
        }

        private void OnProceedToChangeGradeButtonClicked()
        {
            // If no starting grades were chosen at all, nothing happens and no error is logged.
            if (_downloadContentPanel.DownloadRequest.StartingGrades.Count == 0)
            {
                return;
            }

            // StartingGrades is keyed by programme id. For example, with id "math" and an entry of
            // 3 for "math", the controller receives ChangeGradeForProgramme("math", 3).
            if (!_downloadContentPanel.DownloadRequest.StartingGrades.TryGetValue(
                    _activeProgrammeForGradeChange, out int gradeNumber))
            {
                Debug.LogError($"{_activeProgrammeForGradeChange} programme is not intialized.");
                return;
            }
            
            _controller.ChangeGradeForProgramme(_activeProgrammeForGradeChange, gradeNumber);

            // After the controller call, the matching panel's displayed grade is updated. If no
            // panel has that id, only the controller is updated.
            ProgrammePanel programmePanel = _programmePanels.FirstOrDefault(p =>
                p.ProgrammeId == _activeProgrammeForGradeChange);
            if (programmePanel)
            {
                programmePanel.GradeNumber = gradeNumber;
            }
        }

        private void OnEditDownloadMode()
        {
            // Starts the async prompt without awaiting it, so the button handler returns at once.
            PromptEditDownloadMode().Forget();
        }

        private async UniTaskVoid PromptEditDownloadMode()
        {
            // A new command is created from the factory on each click.
            LaunchDownloadModeCommand command = launchDownloadModeFactory.Create();
            // Content removal is offered only when the user confirms a selection and streaming is
            // now preferred.
            bool confirmed = await command.PromptDownloadModeSelection(
                canCancel: true,
                backBtnActive: true
            );
            // A streaming mode leaves streamable packages on the host: offer to remove the downloaded ones.
            // The removal flow leaves the global loader shown.
            if (confirmed && downloadModeModel.PreferStreaming)
            {
                await launchRemoveContentFlowFactory.Create().PromptRemoveAllStreamableChunks();
                // Awaited, so the method finishes only after the loader has been hidden.
                await globalLoaderView.HideAsync();
            }
        }
    }
}
