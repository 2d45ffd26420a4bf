/*
 * Base for the teacher search screens. It wires the back button, clears the screen each time it is
 * shown, and gives subclasses the ViewManager they use to switch screens.
 */
using System;
using ALVERIX.UI;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Onboarding;

namespace _UkraineMath.Scripts.TeacherSearch.View
{
    public abstract class FindTeacherView : ALVERIX.UI.View
    {
        [SerializeField] private Button _backButton;
        [SerializeField] private TextMeshProUGUI _title;

        protected ViewManager ViewManager;

        public event Action BackClicked;

        public void Init(ViewManager viewManager)
        {
            // Must be called before a subclass navigates through ViewManager, which is null until
            // then.
            ViewManager = viewManager;
        }

        public virtual void OnBackClicked()
        {
            // Subclasses that override this navigate directly and never raise BackClicked.
            BackClicked?.Invoke();
        }
        
        public override UniTask Show()
        {
            Clear();
            return base.Show();
        }

        protected virtual void Awake()
        {
            _backButton.onClick.AddListener(OnBackClicked);
        }

        public virtual void Clear() { }

        protected virtual void OnDestroy()
        {
            _backButton.onClick.RemoveListener(OnBackClicked);
        }
    }
}
