/*
 * A selectable account card that shows a username and a localized role, and reports its stored
 * Guid to a callback when its button is clicked.
 */
using System;
using Polyglot;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MelvoRio.CantWaitToLearn.UserSelection.Components
{
    public class AccountCard : MonoBehaviour
    {
        [SerializeField] private LocalizedTextMeshProUGUI _roleText;
        [SerializeField] TextMeshProUGUI _userName;
        [SerializeField] Button button;

        private Guid _guid;
        private Action<Guid> _onUserSelected;

        public void SetUsername(string username)
        {
            _userName.text = username;
        }
        
        public void SetRole(string role)
        {
            // The role string is used as a localization key, not as display text.
            _roleText.Key = role;
        }

        public void SetGuid(Guid guid)
        {
            _guid = guid;
        }

        public void OnCardPressed(Action<Guid> action)
        {
            // Each call replaces the stored callback. If SetGuid was never called, the click
            // reports the default (empty) Guid.
            _onUserSelected = action;

            button.onClick.AddListener(OnButtonClicked);
        }

        private void OnButtonClicked()
        {
            _onUserSelected?.Invoke(_guid);
        }
    }
}
