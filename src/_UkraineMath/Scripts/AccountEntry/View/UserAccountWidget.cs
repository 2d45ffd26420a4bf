/*
 * Profile summary card on the account screen. It shows the name and avatar, then adds one
 * localized row for the player's age and one plain-text row per programme giving the count of
 * completed lessons. All rows are cloned from a template row, which is hidden afterwards. Its
 * buttons open the UserProfile scene or return to Accounts once the global loader is shown. Awake
 * subscribes the buttons and OnDestroy unsubscribes them, while Initialize fills the rows.
 */
using System.Collections.Generic;
using System.Linq;
using Polyglot;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.App;
using MelvoRio.CantWaitToLearn.Gameworld;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.User.Models;
using MelvoRio.CantWaitToLearn.User.Providers;
using MelvoRio.CantWaitToLearn.User.Services;
using MelvoRio.CantWaitToLearn.Utils;
using Zenject;
using Syvovo.ScreenTransition;
using System;

namespace _UkraineMath.Scripts.AccountEntry.View
{
    public class UserAccountWidget : MonoBehaviour
    {
        [SerializeField] private Image _avatar;
        [SerializeField] private Button _switchAccountButton;
        [SerializeField] private LocalizedTextMeshProUGUI _profileWidgetParamTemplate;
        [SerializeField] private TextMeshProUGUI _username;
        [SerializeField] private Button _showProfileButton;
        [Inject] private readonly AvatarImageProvider avatarImageProvider;
        [Inject(Id = LoaderInstances.GlobalLoader)]
        private readonly FadeLoaderView globalLoaderView;
        [Inject] private readonly ZenjectSceneLoader _sceneLoader;
        [Inject] private readonly ProgrammeLibrary _programmeLibrary;
        [Inject] private readonly ProgressProvider _progressProvider;
        [Inject] private readonly IUserService _userService;
        
        
        
        private readonly List<LocalizedTextMeshProUGUI> _widgetParams = new();
        
        /// <summary>
        /// async void, so control returns to the caller at the first await. Programme rows then
        /// appear one by one, in library order, as each progress lookup completes. A null profile
        /// leaves the widget untouched.
        /// </summary>
        public async void Initialize(UserProfileData profile)
        {
            if (profile == null) return;
            _username.text = profile.PlayerName.Value;
            _avatar.sprite = avatarImageProvider.GetAvatarSpriteById(profile.PlayerAvatarId.Value);

            AddWidgetLocaleParam("login-age", profile.PlayerAge.Value.ToString());
            
            foreach (var programme in _programmeLibrary.Programmes)
            {
                var repository = await _progressProvider.GetProgressForProgramme(programme);
                // The user id comes from the user service's profile rather than the argument; the
                // account entry view passes that same profile in.
                var progressFile = await repository.GetProgressForUser(_userService.Profile.PlayerGuid.Value);
                // Counts only lessons marked completed. For example, 12 lesson entries with 5
                // completed produce the row "Label: 5".
                var completedCount = progressFile.LessonProgresses.Count(lp => lp.IsCompleted);
                AddWidgetText($"{programme.Label}: {completedCount}");
            }

            // The template is hidden only after every row has been cloned. Clones copy the
            // template's active state, so hiding it earlier would also hide the new rows.
            _profileWidgetParamTemplate.gameObject.SetActive(false);
        }

        private void Awake()
        {
            _switchAccountButton.onClick.AddListener(OnSwitchAccountClicked);
            _showProfileButton.onClick.AddListener(OnShowProfileClicked);
        }

        private void OnDestroy()
        {
            _switchAccountButton.onClick.RemoveListener(OnSwitchAccountClicked);
            _showProfileButton.onClick.RemoveListener(OnShowProfileClicked);
        }

        private async void OnShowProfileClicked()
        {
            await globalLoaderView.ShowAsync();
            _sceneLoader.LoadSceneAsync("UserProfile");
        }

        private async void OnSwitchAccountClicked()
        {
            await globalLoaderView.ShowWithDelayAsync(0.1f);
            _sceneLoader.LoadSceneAsync("Accounts");
        }

        private void AddWidgetText(string text)
        {
            var widget = Instantiate(_profileWidgetParamTemplate, _profileWidgetParamTemplate.transform.parent);
            // Disabling the localized component keeps it from replacing the plain text that is set
            // next.
            widget.enabled = false;
            widget.GetComponent<TextMeshProUGUI>().text = text;
        }
        
        /// <summary>
        /// The clone keeps localization enabled, so the key and its single parameter, such as the
        /// age, produce the row's text.
        /// </summary>
        private void AddWidgetLocaleParam(string localeKey, string value)
        {
            var widget = Instantiate(_profileWidgetParamTemplate, _profileWidgetParamTemplate.transform.parent);
            widget.Key = localeKey;
            widget.SetParameters(value);
        }

        private void ClearWidgetParams()
        {
            foreach (var profileWidgetParam in _widgetParams)
            {
                Destroy(profileWidgetParam.gameObject);
            }
            _widgetParams.Clear();
        }
    }
}
