/*
 * A selectable avatar tile. Clicking its button raises AvatarSelected with the tile itself.
 * Listeners can then read its id and toggle its highlight through the setters.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.StudentRegistration.View.Avatar
{
    public class AvatarItemView : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private Sprite _avatarSprite;
        [SerializeField] private GameObject _selectedState;
        /// <summary>
        /// Set in the Inspector but replaceable at runtime through SetAvatarId.
        /// </summary>
        [SerializeField] private string _avatarId;

        public event Action<AvatarItemView>  AvatarSelected;
        
        /// <summary>
        /// Sets the Image on this same GameObject; the _avatarSprite field is not used or changed.
        /// </summary>
        public void SetAvatarImage(Sprite avatarValue)
        {
            GetComponent<Image>().sprite = avatarValue;
        }

        public void SetSelected(bool state)
        {
            _selectedState.SetActive(state);
        }

        public void SetAvatarId(string id)
        {
            _avatarId = id;
        }

        public string GetAvatarId()
        {
            return _avatarId;
        }


        private void Awake()
        {
            _button.onClick.AddListener(OnButtonClicked);
        }

        private void OnDestroy()
        {
            // Removes the click handler added in Awake when the tile is destroyed.
            _button.onClick.RemoveListener(OnButtonClicked);
        }

        private void OnButtonClicked()
        {
            AvatarSelected?.Invoke(this);
        }
    }
}
