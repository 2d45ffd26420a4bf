/*
 * Fills the account entry screen from the signed-in user's profile. It shows the account widget,
 * the role-specific action buttons, the player name, and a one-item dropdown holding the player's
 * invitation code. Choosing that item copies the code to the system clipboard. When the optional
 * scene context asks for it, teachers are also shown the password check panel.
 */
using BetterUnityDropdown;
using TMPro;
using UnityEngine;
using MelvoRio.CantWaitToLearn.User.Providers;
using MelvoRio.CantWaitToLearn.User.Services;
using MelvoRio.CantWaitToLearn.Audio;
using Zenject;
using _UkraineMath.Scripts.AccountEntry.Context;

namespace _UkraineMath.Scripts.AccountEntry.View
{
    public class AccountEntryView : MonoBehaviour
    {
        [SerializeField] private UserAccountWidget _accountWidget;
        [SerializeField] private UserAccountActionButtons _accountActionButtons;
        [SerializeField] private TextMeshProUGUI _username;
        [SerializeField] private BetterDropdown _userIdDropdown;
        [SerializeField] private CheckPasswordView _checkPasswordView;

        [Inject] private IUserDataProvider userDataProvider;

        [Inject(Id = MelvoRio.CantWaitToLearn.App.LoaderInstances.GlobalLoader)]
        protected Syvovo.ScreenTransition.FadeLoaderView globalLoaderView;
        [Inject] protected ZenjectSceneLoader sceneLoader;
        [Inject] private IUserService userService;
        [Inject] private AudioController audioController;
        [Inject(Optional = true)] private AccountEntryContext _context;
        
        private string _userInvitationCode;

        public void Intialize()
        {
            // With no profile nothing is filled, and the dropdown handler is never attached.
            if (userService.Profile == null)
            {
                return;
            }
            
            _accountWidget.Initialize(userService.Profile);
            _accountActionButtons.Initialize(userService.Profile);
            _username.text = userService.Profile.PlayerName.Value;
            
            // Clearing first leaves the dropdown with exactly one item, the current profile's
            // code.
            _userIdDropdown.ClearAll();
            _userInvitationCode = userService.Profile.PlayerCode.Value;
            _userIdDropdown.Add(new DropdownItemData(_userInvitationCode, _userInvitationCode));

            // The context is injected optionally, so a missing context counts as no check. The
            // null-conditional yields null, and null == true is false.
            if (_context?.RequirePasswordCheck == true && userService.Profile.IsTeacher)
            {
                _checkPasswordView.Intialize(userService.Profile);
                _checkPasswordView.gameObject.SetActive(true);
            }

            // Subscribed on every Intialize call, so calling it twice makes each dropdown change
            // run the handler twice.
            _userIdDropdown.OnValueChanged += OnUserIdDropdownChanged;
        }

        private void OnDestroy()
        {
            if (_userIdDropdown != null)
            {
                _userIdDropdown.OnValueChanged -= OnUserIdDropdownChanged;                
            }
        }

        /// <summary>
        /// The chosen index is ignored. The dropdown returns to its default text and the stored
        /// code is copied, so the item can be picked again to copy again.
        /// </summary>
        private void OnUserIdDropdownChanged(int index)
        {
            _userIdDropdown.SetDefaultText();
            GUIUtility.systemCopyBuffer = _userInvitationCode;
        }
    }
}
