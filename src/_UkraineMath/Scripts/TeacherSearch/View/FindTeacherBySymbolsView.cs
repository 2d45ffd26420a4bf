/*
 * Wraps the symbol panel. It passes the panel's completed code on as CodeEntered, raises
 * FindTeacherByCodeClicked from its button, and clears the panel whenever the view is shown.
 */
using System;
using _UkraineMath.Scripts.TeacherSearch.View.EnterSymbols;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.TeacherSearch.View
{
    public class FindTeacherBySymbolsView : FindTeacherView
    {
        [SerializeField] private SymbolsPanelView _symbolsPanelView;
        [SerializeField] private Button _findTeacherByCodeButton;

        public event Action<string> CodeEntered;
        public event Action FindTeacherByCodeClicked;

        /// <summary>
        /// The base Show calls this, so each visit starts with an empty code.
        /// </summary>
        public override void Clear()
        {
            _symbolsPanelView.Clear();
        }

        protected override void Awake()
        {
            base.Awake();

            // Init creates the panel's code buffer, which Clear and symbol picks depend on.
            _symbolsPanelView.Init();
            _symbolsPanelView.CodeEntered += OnCodeEntered;

            _findTeacherByCodeButton.onClick.AddListener(OnFindTeacherByCodeClicked);
        }

        protected override void OnDestroy()
        {
            _symbolsPanelView.CodeEntered -= OnCodeEntered;
        }

        private void OnCodeEntered(string code)
        {
            CodeEntered?.Invoke(code);
        }

        private void OnFindTeacherByCodeClicked()
        {
            FindTeacherByCodeClicked?.Invoke();
        }
    }
}
