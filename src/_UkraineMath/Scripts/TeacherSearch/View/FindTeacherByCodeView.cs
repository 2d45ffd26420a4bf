/*
 * Text entry for a teacher code. The search button is enabled only while the field holds exactly
 * five characters, and pressing it raises CodeEntered with the text.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.TeacherSearch.View
{
    public class FindTeacherByCodeView : FindTeacherView
    {
        [SerializeField] private TMP_InputField _codeInput;
        [SerializeField] private Button _searchButton;

        public event Action<string> CodeEntered;

        public override void OnBackClicked()
        {
            // Back goes to symbol entry instead of raising BackClicked.
            ViewManager.Show<FindTeacherBySymbolsView>();
        }

        public override void Clear()
        {
            // Setting the text raises onValueChanged, which disables the search button again for
            // the empty field.
            _codeInput.text = String.Empty;
        }

        protected override void Awake()
        {
            base.Awake();
            
            _searchButton.interactable = false;

            _searchButton.onClick.AddListener(OnSearchClicked);
            _codeInput.onValueChanged.AddListener(OnCodeInputChanged);
        }

        private void OnCodeInputChanged(string code)
        {
            _searchButton.interactable = code.Length == 5;
        }

        private void OnSearchClicked()
        {
            CodeEntered?.Invoke(_codeInput.text);
        }
    }
}
