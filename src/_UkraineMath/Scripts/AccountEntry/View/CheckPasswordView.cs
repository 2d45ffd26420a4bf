/*
 * Password gate shown over the account entry screen for teachers. It displays the profile's name
 * and role, and keeps the profile button disabled until the typed password passes two checks:
 * local length checks, then the user management service's check against the profile's email. Back
 * returns to the Accounts scene and restore opens RestorePassword, each after the global loader is
 * shown. Intialize must run before any button is pressed, because validation reads the profile
 * stored there. The listeners it adds are removed in OnDestroy.
 */
using _UkraineMath.Scripts.Login.Model;
using Cysharp.Threading.Tasks;
using System;
using System.Linq;
using TMPro;
using Zenject;
using MelvoRio.CantWaitToLearn.User.Models;
using MelvoRio.CantWaitToLearn.UserSelection.Components;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.User.Services;

namespace _UkraineMath.Scripts.AccountEntry.View
{
    public class CheckPasswordView : MonoBehaviour
    {
        [SerializeField] private Button _backButton;
        [SerializeField] private AccountCard _accountCard;
        [SerializeField] private TMP_InputField _password;
        [SerializeField] private Button _confirmButton;
        [SerializeField] private Button _restorePasswordButton;
        [SerializeField] private Button _userProfileButton;
        
        [Inject(Id = MelvoRio.CantWaitToLearn.App.LoaderInstances.GlobalLoader)]
        private readonly Syvovo.ScreenTransition.FadeLoaderView globalLoaderView;
        [Inject] private readonly ZenjectSceneLoader _sceneLoader;
        [Inject] private IUserManagementService _userManagementService;
        
        private UserProfileData _profile;

        public void Intialize(UserProfileData profile)
        {
            _profile = profile;
            
            _accountCard.SetUsername(profile.PlayerName.Value);
            _accountCard.SetRole(profile.IsTeacher ? "Teacher" : "Student");

            // Selecting the input field activates the confirm button.
            _password.onSelect.AddListener(OnInputSelected);
            _backButton.onClick.AddListener(OnBackButtonPressed);
            _confirmButton.onClick.AddListener(OnConfirmButtonPressed);
            _restorePasswordButton.onClick.AddListener(OnRestorePasswordButtonPressed);
            // Stays disabled until a confirm succeeds in OnConfirmButtonPressed.
            _userProfileButton.interactable = false;
        }

        private void OnInputSelected(string text)
        {
            _confirmButton.gameObject.SetActive(true);
        }

        private async void OnBackButtonPressed()
        {
            await globalLoaderView.ShowWithDelayAsync(0.1f);
            _sceneLoader.LoadSceneAsync("Accounts");
        }

        private async void OnConfirmButtonPressed()
        {    
            // NotValid returns true on failure. The panel closes and the profile button is enabled
            // only after a successful check.
            if (await NotValid()) return;
            
            gameObject.SetActive(false);
            _userProfileButton.interactable = true;
        }

        private async void OnRestorePasswordButtonPressed()
        {
            await globalLoaderView.ShowWithDelayAsync(0.1f);
            _sceneLoader.LoadSceneAsync("RestorePassword");
        }

        /// <summary>
        /// Returns true when the password fails, and updates the field's outline colour and hint
        /// either way. It needs a child named Hint holding a ValidationHint and an Outline
        /// component on the field; without them the lookups return null and the call throws.
        /// </summary>
        public async UniTask<bool> NotValid()
        {
            LoginFormModel model = new LoginFormModel()
            {
                Email = _profile.PlayerMail.Value,
                Password = _password.text
            };
            
            var (isValid, errorString) =  await ValidatePassword(model);
            var hint = _password.transform.Find("Hint").GetComponentInChildren<ValidationHint>();
            _password.GetComponent<Outline>().effectColor = isValid ? ValidationSettings.VALID_OUTLINE_COLOR : ValidationSettings.INVALID_OUTLINE_COLOR;

            if (!isValid)
            {
                hint.SetHeaderText(errorString);
                hint.Show();
                return true;
            }
            hint.Hide();
            return false;
        }
        
        /// <summary>
        /// The local checks run first, so the service is called only for a non-empty password of 6
        /// to 30 characters. For example, a 5-character password returns the length message without
        /// any request. Only the first local error message is reported.
        /// </summary>
        private async UniTask<(bool isValid, string errorString)> ValidatePassword(LoginFormModel model)
        {
            var passwordValidator = InputValidator.NotEmpty(model.Password, "Відсутність обов'язкового поля").IsWithinLength(6, 30, "Недопустима довжина").Result();
            if (!passwordValidator.IsValid)
            {
                return (false, passwordValidator.ErrorMessages.First());
            }

            // Sends the profile's email together with the typed password, so the result depends on
            // the service's stored credentials.
            var isPasswordValid = await _userManagementService.IsPasswordValid(model);
            if (!isPasswordValid)
            {
                return (false, "Паролі не сходяться");
            }

            return (true, string.Empty);
        }
        
        private void OnDestroy()
        {
            _password.onSelect.RemoveListener(OnInputSelected);
            _backButton.onClick.RemoveListener(OnBackButtonPressed);
            _confirmButton.onClick.RemoveListener(OnConfirmButtonPressed);
            _restorePasswordButton.onClick.RemoveListener(OnRestorePasswordButtonPressed);
        }
    }
}
