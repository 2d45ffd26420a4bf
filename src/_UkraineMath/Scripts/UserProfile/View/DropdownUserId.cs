/*
 * Dropdown that holds a user id as its only item and shows each character of the id as an icon.
 * Its background sprite changes with the open state. Call Init with the id before use; OnDestroy
 * removes the state handler.
 */
using BetterUnityDropdown;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.UserProfile.View
{
    public class DropdownUserId : BetterDropdown
    {
        [SerializeField]
        private Sprite[] _icons;
        [SerializeField]
        private Image[] _symbols;
        [SerializeField]
        private Image _imgBackground;
        [SerializeField]
        private Sprite _imgOpen;
        [SerializeField]
        private Sprite _imgClosed;

        public void Init(string userId)
        {
            ClearAll();
            
            // The item is created with the id as both of its arguments.
            Add(new DropdownItemData(userId, userId));
            SetSymbols(userId);
            OnStateChanged += SetImageState;
        }

        private void SetSymbols(string userId)
        {
            for (int i = 0; i < userId.Length; i++)
            {
                // Character '1' maps to icon 0 and '2' to icon 1. The id may hold only digits from
                // '1' up to the icon count, and no more characters than _symbols has.
                _symbols[i].sprite = _icons[userId[i] - '1'];
            }
        }

        public void ChangeState()
        {
            // Makes the base state toggle callable from outside this class.
            base.ChangeState();
        }

        private void SetImageState(bool isOpen)
        {
            _imgBackground.sprite = isOpen ? _imgOpen : _imgClosed;
        }
        
        private void OnDestroy()
        {
            OnStateChanged -= SetImageState;
        }
    }
}
