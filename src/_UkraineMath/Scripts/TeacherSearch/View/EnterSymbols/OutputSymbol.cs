/*
 * One slot of the entered code. It shows the chosen sprite, raises Clicked when tapped, and hides
 * or animates a checkmark by scaling it between zero and one.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.TeacherSearch.View.EnterSymbols
{
    public class OutputSymbol : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private Image _symbol;
        [SerializeField] private Image _checkmark;
        
        public event Action Clicked;

        public bool Interactable
        {
            get => _button.interactable;
            set => _button.interactable = value;
        }

        public void SetSymbol(Sprite symbol)
        {
            _symbol.sprite = symbol;
            // Passing null disables the image; this is how a slot is emptied.
            _symbol.enabled = symbol;
        }

        public Tween PlayShowCheckmarkAnimation()
        {
            // Scales up over half a second and returns the tween so a caller can place it in a
            // sequence and await it.
            return _checkmark.rectTransform.DOScale(Vector2.one, 0.5f);
        }

        public void HideCheckmark()
        {
            _checkmark.rectTransform.localScale = Vector2.zero;
        }

        private void Awake()
        {
            HideCheckmark();

            _button.onClick.AddListener(OnOutputClicked);
        }

        private void OnOutputClicked()
        {
            Clicked?.Invoke();
        }
    }
}
