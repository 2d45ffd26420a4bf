/*
 * Hosts a set of FindTeacherView panels behind one shared ViewManager and starts on the code-entry
 * panel. A submitted code is looked up through the injected search service. A null result clears
 * the entry panel; any other result switches to the confirm panel, which is given the teachers
 * found. Back clears the entry and deactivates this object.
 */
using System;
using _UkraineMath.Scripts.TeacherSearch.Service;
using _UkraineMath.Scripts.TeacherSearch.View;
using ALVERIX.UI;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.User.Models;
using Zenject;

namespace ALVERIX.UI.Screens.TeacherSearch.View
{
    public class StudentSearchView : MonoBehaviour
    {
        [SerializeField] private FindTeacherView[] _views;
        [SerializeField] private Button _backButton;
        [Inject] private ITeacherSearchService _service;

        private ViewManager _viewManager;
        private FindTeacherByCodeView _findTeacherByCode;
        private ConfirmStudentView _confirmStudent;

        public Action<ProfileInfo> OnStudentConfirm;

        private void Awake()
        {
            // Every panel gets the shared manager before any Select or Show call relies on it.
            _viewManager = new ViewManager(_views);
            foreach (var view in _views)
                view.Init(_viewManager);

            _findTeacherByCode = _viewManager.Select<FindTeacherByCodeView>();
            _findTeacherByCode.CodeEntered += OnCodeEntered;

            _confirmStudent = _viewManager.Select<ConfirmStudentView>();
            // The delegate value held at Awake is what gets combined into OnConfirm, so assigning
            // OnStudentConfirm after Awake does not reach the confirm panel.
            _confirmStudent.OnConfirm += OnStudentConfirm;
            _viewManager.Show<FindTeacherByCodeView>();

            _backButton.onClick.AddListener(OnBackClicked);
        }

        private async void OnCodeEntered(string code)
        {
            var teachers = await _service.FindTeacherByCodeAsync(code);
            // A null lookup result keeps the user on the entry panel with the field cleared.
            if (teachers == null)
            {
                _findTeacherByCode.Clear();
                return;
            }

            _viewManager.Show<ConfirmStudentView>().Init(teachers);
        }

        private void OnBackClicked()
        {
            _findTeacherByCode.Clear();
            gameObject.SetActive(false);
        }
    }
}
