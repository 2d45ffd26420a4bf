/*
 * Turns the profile dictionary into clickable account cards. Each card comes from a teacher or
 * student prefab through the DI container, is parented under the card container, and gets its
 * role, name and id. Teacher cards are moved to the front. Pressing a card calls the controller's
 * EnterAs with that card's id. After all cards exist, the layout is rebuilt so that horizontal
 * scrolling is turned on only when the cards are wider than the viewport.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.User.Models;
using MelvoRio.CantWaitToLearn.UserSelection.Components;
using Zenject;

namespace MelvoRio.CantWaitToLearn.UserSelection
{
    public class AccountSelectionView : MonoBehaviour
    {
        [SerializeField] private Transform accountTeacherCardPrefab;
        [SerializeField] private Transform accountStudentCardPrefab;
        [SerializeField] private RectTransform accountCardContainer;
        [SerializeField] private RectTransform _scrollView;
        [SerializeField] private ScrollRect _scrollRect;
        [Inject] private DiContainer container;
        [Inject] private AccountSelectionController controller;

        public void Initialize(Dictionary<Guid, UserProfileData> profiles)
        {
            foreach (var (guid, profile) in profiles)
            {
                CreateAccountCard(profile, guid);
            }
            SetScroll();
        }

        void CreateAccountCard(UserProfileData profile, Guid guid)
        {
            var card = container
                .InstantiatePrefab(profile.IsTeacher ? accountTeacherCardPrefab : accountStudentCardPrefab,
                    accountCardContainer
                )
                .GetComponent<AccountCard>();
            card.SetRole(profile.IsTeacher ? "Teacher" : "Student");
            if (profile.IsTeacher)
            {
                // Moves teacher cards ahead of student cards; with several teachers, the one
                // created last ends up first.
                card.transform.SetAsFirstSibling();
            }
            card.SetUsername(profile.PlayerName.Value);
            card.SetGuid(guid);
            // The task from EnterAs is started and not awaited here.
            card.OnCardPressed(guid => controller.EnterAs(guid).Forget());
        }

        private void SetScroll()
        {
            // Forces a layout rebuild so the container's width counts the cards just added in this
            // frame rather than its earlier size.
            LayoutRebuilder.ForceRebuildLayoutImmediate(accountCardContainer);
            // For example, an 800-wide viewport with 1200-wide content enables scrolling, while
            // 600-wide content disables it.
            var shouldActivateScrollBar = _scrollView.rect.width < accountCardContainer.rect.width;
            _scrollRect.horizontal = shouldActivateScrollBar;
        }
    }
}
