/*
 * Shows one profile's name, localized age and avatar, and passes that profile to a registered
 * callback when the confirm button is pressed.
 */
using System;
using Polyglot;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Gameworld;
using MelvoRio.CantWaitToLearn.User.Models;
using Zenject;

namespace _UkraineMath.Scripts.TeacherSearch.View
{
    public class FindTeacherCard : MonoBehaviour
    {
        [SerializeField] private Button _confirmButton;
        [SerializeField] private TextMeshProUGUI _teacherName;
        [SerializeField] private LocalizedTextMeshProUGUI _teacherAge;
        [SerializeField] private Image _avatar;
        [SerializeField] private ProfileInfo _teacherProfile;
        
        [Inject]
        private readonly AvatarImageProvider _avatarImageProvider;
        
        private Action<ProfileInfo> _onTeacherSelected;
        
        public void Init(ProfileInfo teacher)
        {
            _teacherProfile = teacher;
            _teacherName.text = teacher.Name;
            // The age goes in as a parameter of the localized text instead of being set directly.
            _teacherAge.SetParameters(teacher.Age);
            // This needs the injected provider, so the card must be created through a DiContainer.
            _avatar.sprite = _avatarImageProvider.GetAvatarSpriteById(teacher.AvatarId);
        }

        public void OnConfirmPressed(Action<ProfileInfo> action)
        {
            _onTeacherSelected = action;
            // Init and this call may come in either order, because the profile is read only at
            // click time.
            _confirmButton.onClick.AddListener(OnButtonClicked);
        }

        private void OnButtonClicked()
        {
            _onTeacherSelected?.Invoke(_teacherProfile);
        }
        
    }
}
