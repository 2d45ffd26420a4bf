/*
 * Lists student profiles as cards. When a card is confirmed, it sends an add request through the
 * search service, returns to code entry and raises OnConfirm with the chosen profile. Each Init
 * call rebuilds the card list and then decides whether horizontal scrolling is needed.
 */
using System;
using _UkraineMath.Scripts.TeacherSearch.Service;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.User.Models;
using MelvoRio.CantWaitToLearn.User.Services;
using Zenject;

namespace _UkraineMath.Scripts.TeacherSearch.View
{
    public class ConfirmStudentView : FindTeacherView
    {
        [SerializeField] private FindTeacherCard _teacherCardPrefab;
        [SerializeField] private RectTransform _cardContainer;
        [SerializeField] private RectTransform _scrollView;
        [SerializeField] private ScrollRect _scrollRect;
        
        [Inject]
        private readonly IUserService _userService;
        
        [Inject]
        private readonly ITeacherSearchService _service;
        
        [Inject]
        private DiContainer container;
        
        public Action<ProfileInfo> OnConfirm;
        
        public void Init(ProfileInfo[] students)
        {
            ClearCards();
            foreach (var student in students)
            {
                // Instantiating through the DiContainer fills the card's injected fields, such as
                // its avatar provider. A plain Instantiate would leave them empty.
                var card = container.InstantiatePrefab(_teacherCardPrefab, _cardContainer)
                    .GetComponent<FindTeacherCard>();
                card.Init(student);
                card.OnConfirmPressed((studentProfile) =>
                {
                    OnStudentSelected(studentProfile);
                });
            }
            
            SetScroll();
        }
        
        public override void OnBackClicked()
        {
            ViewManager.Show<FindTeacherByCodeView>();
        }

        protected override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// The steps run in order: the request finishes before the view changes and before
        /// OnConfirm fires. Because this is async void, no caller can observe an exception from the
        /// request.
        /// </summary>
        private async void OnStudentSelected(ProfileInfo studentProfile)
        {
            var UUID =  _userService.Profile.PlayerGuid.Value.ToString();
                
            await _service.AddStudentRequest(studentProfile.UserId, UUID);
            ViewManager.Show<FindTeacherByCodeView>();
            OnConfirm?.Invoke(studentProfile);
        }
        
        private void ClearCards()
        {
            // Destroy takes effect at the end of the frame, so removing children while iterating
            // the transform visits every child.
            foreach(var childCardContainer in _cardContainer)
            {
                Destroy(((Transform)childCardContainer).gameObject);
            }
        }

        private void SetScroll()
        {
            // The immediate rebuild makes the container width current for this frame. With an
            // 800-wide viewport and 1200-wide content, horizontal scrolling turns on.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_cardContainer);
            _scrollRect.horizontal = _scrollView.rect.width < _cardContainer.rect.width;
        }
    }
}
