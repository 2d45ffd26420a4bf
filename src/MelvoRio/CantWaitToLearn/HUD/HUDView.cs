/*
 * Drives the game world's HUD widgets. It exposes the buttons so other code can attach handlers,
 * and it keeps the shown avatar id and the next grade index for those handlers to read. The
 * diploma button and the settings panel are animated with DOTween. Awake hides the settings panel,
 * the conditional buttons and the interaction blocker, so any Show call must come after it.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Gameworld;
using Zenject;

namespace MelvoRio.CantWaitToLearn.HUD
{
    /// <summary>
    /// The game world's HUD: the child's name and avatar, the map, homework, diploma and next-grade
    /// buttons, and the settings panel (switch account or programme, caregiver area).
    /// </summary>
    public class HUDView : MonoBehaviour
    {
        [Inject] private AvatarImageProvider avatarImageProvider;

        [SerializeField] private TMP_Text usernameText;
        [SerializeField] private Image avatarImage;
        [SerializeField] private Button mapButton;
        [SerializeField] private Button homeworkButton;
        [SerializeField] private Button diplomaButton;
        [SerializeField] private Button nextGradeButton;
        [SerializeField] private Button settingsButton;
        [SerializeField] private GameObject gameworldSettings;
        [SerializeField] private Button closeSettingsButton;
        [SerializeField] private Button switchAccountButton;
        [SerializeField] private Button switchProgrammeButton;
        [SerializeField] private Button caregiverButton;
        [SerializeField] private Button caregiverLockBackButton;
        [SerializeField] private Button userDashboardBackButton;
        [SerializeField] private Image changeGradeHomeImage;
        [SerializeField] private Image changeGradeProfileImage;
        /// <summary>
        /// Hidden in Awake and switched only through SetInteractionBlockerEnabled.
        /// </summary>
        [SerializeField] private GameObject interactionBlocker;

        public Button MapButton => mapButton;
        public Button HomeworkButton => homeworkButton;
        public Button DiplomaButton => diplomaButton;
        public Button NextGradeButton => nextGradeButton;
        public Button SettingsButton => settingsButton;
        public Button CloseSettingsButton => closeSettingsButton;
        public Button SwitchAccountButton => switchAccountButton;
        public Button SwitchProgrammeButton => switchProgrammeButton;
        public Button CaregiverButton => caregiverButton;
        public Button CaregiverLockBackButton => caregiverLockBackButton;
        public Button UserDashboardBackButton => userDashboardBackButton;
        public Image ChangeGradeHomeImage => changeGradeHomeImage;
        public Image ChangeGradeProfileImage => changeGradeProfileImage;
        public string AvatarId { get; private set; }
        public int NextGradeIndex { get; private set; }

        private void Awake()
        {
            gameworldSettings.SetActive(false);
            homeworkButton.gameObject.SetActive(false);
            diplomaButton.gameObject.SetActive(false);
            nextGradeButton.gameObject.SetActive(false);
            userDashboardBackButton.gameObject.SetActive(false);
            interactionBlocker.SetActive(false);
        }

        public void SetUsernameText(string username)
        {
            usernameText.text = username;
        }

        public void SetProfileAvatar(string avatarId)
        {
            AvatarId = avatarId;
            // An unknown id gives a null sprite, but AvatarId still keeps the requested id.
            avatarImage.sprite = avatarImageProvider.GetAvatarSpriteById(avatarId);
        }

        public void SetInteractionBlockerEnabled(bool isEnabled)
        {
            interactionBlocker.SetActive(isEnabled);
        }

        public void ShowDiplomaButton()
        {
            diplomaButton.gameObject.SetActive(true);
            // Stops any running scale tween first, so repeated calls restart the animation instead
            // of stacking tweens.
            diplomaButton.transform.DOKill();
            // From(0f, true, false) sets the scale to 0 at once; it then grows to 1 over 0.4 s
            // with an Ease.OutBack overshoot.
            diplomaButton.transform.DOScale(1f, 0.4f).From(0f, true, false).SetEase(Ease.OutBack);
        }

        public void ReturnDiplomaButton()
        {
            // Shows the button at once at full size, without the pop-in animation.
            diplomaButton.gameObject.SetActive(true);
            diplomaButton.transform.localScale = Vector3.one;
        }

        public void ShowNextGradeButton(string programmeId, int gradeIndex)
        {
            // Stored so callers can read it back through NextGradeIndex.
            NextGradeIndex = gradeIndex;
            nextGradeButton.gameObject.SetActive(true);
        }

        public void ShowGameworldSettings(bool show, float duration)
        {
            // Stops any running tween, so a quick toggle reverses from the current scale.
            gameworldSettings.transform.DOKill();
            // Activated before scaling up so the growth is visible; when hiding, the panel stays
            // active until the shrink finishes.
            if (show) gameworldSettings.SetActive(true);
            gameworldSettings.transform.DOScale(show ? 1f : 0f, duration).OnComplete(() => gameworldSettings.SetActive(show));
        }

        public void ToggleGameworldSettings()
        {
            // Decides by activeSelf, which stays true while the panel is shrinking, so a toggle
            // during a hide hides again instead of showing.
            ShowGameworldSettings(!gameworldSettings.activeSelf, 0.4f);
        }
    }
}
