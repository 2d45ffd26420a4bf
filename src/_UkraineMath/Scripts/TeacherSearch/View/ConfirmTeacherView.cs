/*
 * Shows the teacher profiles found by a search as cards. Confirming a card sends a request that
 * links the current player to that teacher, shows the global loader and loads the AccountEntry
 * scene. The view's own button raises FindTeacherByCodeClicked for the parent view to handle, and
 * Back returns to symbol entry.
 */
using System;
using Cysharp.Threading.Tasks;
using _UkraineMath.Scripts.TeacherSearch.Service;
using _UkraineMath.Scripts.TeacherSearch.View;
using Syvovo.ScreenTransition;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.User.Models;
using MelvoRio.CantWaitToLearn.User.Services;
using MelvoRio.CantWaitToLearn.App;
using Zenject;

namespace _UkraineMath.Scripts.TeacherSearch.View
{
    public class ConfirmTeacherView : FindTeacherView
    {
        [SerializeField] private FindTeacherCard _teacherCardPrefab;
        [SerializeField] private RectTransform _cardContainer;
        [SerializeField] private Button _findTeacherByCodeButton;
        [SerializeField] private RectTransform _scrollView;
        [SerializeField] private ScrollRect _scrollRect;

        [Inject]
        private readonly IUserService _userService;
        
        [Inject]
        private readonly ITeacherSearchService _service;
        
        [Inject]
        private readonly ZenjectSceneLoader sceneLoader;
        
        [Inject(Id = LoaderInstances.GlobalLoader)]
        private readonly FadeLoaderView globalLoaderView;
        
        [Inject]
        private DiContainer container;
        
        public event Action FindTeacherByCodeClicked;

        public void Init(ProfileInfo[] teachers)
        {
            ClearCards();
            foreach (var teacher in teachers)
            {
                // Created through the DiContainer so each card's injected avatar provider is
                // filled.
                var card = container.InstantiatePrefab(_teacherCardPrefab, _cardContainer)
                    .GetComponent<FindTeacherCard>();
                card.Init(teacher);
                card.OnConfirmPressed((teacherProfile) =>
                {
                    // Only the teacher's UserId is passed on to the request.
                    OnTeacherSelected(teacherProfile.UserId);
                });
            }
            
            SetScroll();
        }
        
        public override void OnBackClicked()
        {
            ViewManager.Show<FindTeacherBySymbolsView>();
        }

        protected override void Awake()
        {
            base.Awake();

            _findTeacherByCodeButton.onClick.AddListener(OnFindTeacherByCodeClicked);
        }

        /// <summary>
        /// The player's guid is read at selection time. The request is awaited first, so the loader
        /// and the scene change wait until the server call returns.
        /// </summary>
        private async void OnTeacherSelected(string teacherUuid)
        {
            var UUID =  _userService.Profile.PlayerGuid.Value.ToString();
                
            await _service.AddStudentRequest(UUID, teacherUuid);
            await globalLoaderView.ShowAsync();
            // The loader is fully shown before the scene load starts. The returned load operation
            // is not awaited.
            sceneLoader.LoadSceneAsync("AccountEntry");
        }

        private void OnFindTeacherByCodeClicked()
        {
            FindTeacherByCodeClicked?.Invoke();
        }
        
        private void ClearCards()
        {
            // Destroy is deferred to the end of the frame, so every child is still visited while
            // iterating.
            foreach(var childCardContainer in _cardContainer)
            {
                Destroy(((Transform)childCardContainer).gameObject);
            }
        }

        private void SetScroll()
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(_cardContainer);
            // Horizontal scrolling is enabled only when content is wider than the viewport, such
            // as 1200-wide content in an 800-wide viewport.
            _scrollRect.horizontal = _scrollView.rect.width < _cardContainer.rect.width;
        }
    }
}
