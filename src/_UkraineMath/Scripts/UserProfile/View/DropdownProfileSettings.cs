/*
 * Dropdown that restores its default header text after each selection. It also swaps its
 * background sprite between the open and closed images whenever its open state changes.
 */
using BetterUnityDropdown;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.UserProfile.View
{
    public class DropdownProfileSettings : BetterDropdown
    {
        [SerializeField]
        private Image _imgBackground;
        [SerializeField]
        private Sprite _imgOpen;
        [SerializeField]
        private Sprite _imgClosed;
        
        private void Awake()
        {
            OnValueChanged += Handle_OnValueChanged;
            OnStateChanged += SetImageState;
        }
        
        private void Handle_OnValueChanged(int optionIndex)
        {
            // Runs after every option choice, so the header goes back to the default text.
            SetDefaultText();
        }
        
        private void SetImageState(bool isOpen)
        {
            _imgBackground.sprite = isOpen ? _imgOpen : _imgClosed;
        }
    }
}
