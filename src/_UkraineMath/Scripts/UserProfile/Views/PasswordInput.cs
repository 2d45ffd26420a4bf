/*
 * Wraps a masked input field together with a label, a background image and a validation hint, and
 * exposes the field and hint to the parent panel. SetActive switches the sprite and the label
 * colour between the active and default looks. Reset clears the text and restores the default
 * look.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.UserProfile.Views
{
    public class PasswordInput : MonoBehaviour
    {
        public ValidationHint ValidationHint => _validationHint;
        public TMP_InputField InputField => _inputField;
        
        [SerializeField]
        private TMP_InputField _inputField;
        [SerializeField]
        private TMP_Text _label;
        [SerializeField]
        private Image _image;
        
        [SerializeField]
        private Sprite _activeSprite;
        [SerializeField]
        private Sprite _defaultSprite;
        
        [SerializeField]
        private Color _activeColor;
        [SerializeField]
        private Color _defaultColor;
        
        [SerializeField]
        private ValidationHint _validationHint;

        private void Start()
        {
            // Sets the character shown in place of each typed character when the field masks its
            // content.
            _inputField.asteriskChar = '•';
        }

        public void SetActive(bool isActive)
        {
            _image.sprite = isActive ? _activeSprite : _defaultSprite;
            _label.color = isActive ? _activeColor : _defaultColor;
        }

        public void Reset()
        {
            // Clears the text; the sprite and label colour are reset on the next line.
            _inputField.text = string.Empty;
            SetActive(false);
        }
    }
}
