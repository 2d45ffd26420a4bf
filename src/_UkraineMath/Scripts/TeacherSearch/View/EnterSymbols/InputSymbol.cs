/*
 * A picker button that shows one symbol sprite and, when clicked, raises Selected with the
 * key-sprite pair it was given.
 */
using System;
using _UkraineMath.Scripts.TeacherSearch.Model;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.TeacherSearch.View.EnterSymbols
{
    public class InputSymbol : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private Image _symbol;
        
        private SymbolKeyValuePair _symbolKvp;

        public event Action<SymbolKeyValuePair> Selected;

        public bool Interactable
        {
            get => _button.interactable;
            set => _button.interactable = value;
        }
        
        public void SetSymbolKvp(SymbolKeyValuePair symbolKvp)
        {
            _symbolKvp = symbolKvp;
            _symbol.sprite = symbolKvp.Value;
            // The Sprite converts to bool through Unity's object check, so the image is hidden
            // when no sprite is assigned instead of drawing an empty box.
            _symbol.enabled = symbolKvp.Value;
        }

        private void Awake()
        {
            _button.onClick.AddListener(OnButtonClicked);
        }

        private void OnButtonClicked()
        {
            // Before SetSymbolKvp is called, this passes null.
            Selected?.Invoke(_symbolKvp);
        }
    }
}
