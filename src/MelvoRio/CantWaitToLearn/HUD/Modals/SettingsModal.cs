/*
 * A settings panel that only exposes its buttons for other code to wire up. It shows or hides
 * itself by activating its own GameObject and holds no sound or registration state itself.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MelvoRio.CantWaitToLearn.HUD.Modals
{
    /// <summary>
    /// The game world's settings: mute sounds and music, register or change the registration.
    /// </summary>
    public class SettingsModal : MonoBehaviour
    {
        [SerializeField] private Button closeButton;
        [SerializeField] private Button sfxButton;
        [SerializeField] private Button musicButton;
        [SerializeField] private Button registerButton;
        [SerializeField] private Button changeRegistrationButton;

        public Button CloseButton => closeButton;
        public Button SfxButton => sfxButton;
        public Button MusicButton => musicButton;
        public Button RegisterButton => registerButton;
        public Button ChangeRegistrationButton => changeRegistrationButton;

        /// <summary>
        /// Only switches activity, with no animation, so the panel appears at once.
        /// </summary>
        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
