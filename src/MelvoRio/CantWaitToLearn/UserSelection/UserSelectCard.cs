/*
 * A clickable card that shows one user's name and picture and reports that user's GUID through
 * OnUserSelected when clicked. Initialize must run before clicks work.
 */
using System;
using UnityEngine;
using TMPro;
using Syvovo.ScreenTransition;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.User.Models;
using MelvoRio.CantWaitToLearn.User.Providers;
using Zenject;

namespace MelvoRio.CantWaitToLearn.UserSelection
{
    public class UserSelectCard : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI usernameText;
        [SerializeField] private Image userProfilePic;

        [Inject] private TextFieldSetter textFieldSetter;
        
        /// <summary>
        /// Must be assigned before a click, because a null callback makes the click do nothing.
        /// </summary>
        public Action<Guid> OnUserSelected { get; set; }

        private Guid guid;
        private Button button;

        /// <summary>
        /// Needs a Button on the same GameObject. A second call replaces the GUID but adds another
        /// click listener.
        /// </summary>
        public void Initialize(string username, Guid guid)
        {
            button = GetComponent<Button>();
            this.guid = guid;
            textFieldSetter.SetText(usernameText, username);
            button.onClick.AddListener(OnAccountSelected);
        }

        public void UpdatePicture(Sprite avatarSprite)
        {
            userProfilePic.sprite = avatarSprite;
        }

        private void OnAccountSelected()
        {
            OnUserSelected?.Invoke(guid);
        }
    }
}
