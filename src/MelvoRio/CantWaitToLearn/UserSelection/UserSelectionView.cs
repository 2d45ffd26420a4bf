/*
 * The user-selection view. Initialize builds one card per stored profile through the DI container,
 * shows each profile's avatar when one is found, and forwards clicks through the OnAccount and
 * OnNewAccount callbacks set by the controller. ShowAvatarSelection opens the avatar picker for a
 * chosen account, and a card's click first plays a feedback animation on that card.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.BuildPipeline;
using MelvoRio.CantWaitToLearn.Gameworld;
using MelvoRio.CantWaitToLearn.Onboarding;
using MelvoRio.CantWaitToLearn.User.Models;
using MelvoRio.CantWaitToLearn.User.Providers;
using MelvoRio.CantWaitToLearn.User.Services;
using Zenject;

namespace MelvoRio.CantWaitToLearn.UserSelection
{
    public class UserSelectionView : MonoBehaviour, IUserSelectionView
    {
        [SerializeField] private UserSelectCard accountPrefab;
        [SerializeField] private Transform parent;
        [SerializeField] private Button newAccountButton;
        [SerializeField] private Button backButton;
        
        [Inject] DiContainer container;
        [Inject] FeatureFlags featureFlags;
        [Inject] private AvatarSelectionView avatarView;
        
        [Inject] private AvatarImageProvider avatarImageProvider;
        
        public Button BackButton => backButton;

        public Action<Guid> OnAccount { get; set; }
        public Action OnNewAccount { get; set; }

        private UserSelectCard buttonPressed;

        public void Initialize(Dictionary<Guid, UserProfileData> profiles)
        {
            avatarView.gameObject.SetActive(false);
            
            foreach (var id in profiles.Keys)
            {
                // InstantiatePrefab goes through the container, so injected fields on the new card
                // are filled in.
                var button = container.InstantiatePrefab(accountPrefab, parent).GetComponent<UserSelectCard>();

                button.Initialize(profiles[id].PlayerName.Value, profiles[id].PlayerGuid.Value);

                var avatarId = profiles[id].PlayerAvatarId.Value;

                var avatarSprite = avatarImageProvider.GetAvatarSpriteById(avatarId);
                
                // If no sprite is found for the avatar id, the card keeps the picture from the
                // prefab.
                if (avatarSprite != null) button.UpdatePicture(avatarSprite);
                
                button.OnUserSelected += guid =>
                {
                    // Recording the clicked card here lets OnAccountSelected play feedback on that
                    // card before the callback is raised.
                    buttonPressed = button;
                    OnAccountSelected(guid);
                };
            }

            newAccountButton.onClick.AddListener(OnNewAccountSelected);
            
            // The pivot depends on the final child count, so it is set after all cards are added.
            SetPivot(); //Set pivot in the end to ensure that no recalculations are required
        }

        private void SetPivot()
        {
            var rectTransfrom = parent.GetComponent<RectTransform>();

            // More than five children puts the pivot on the left, so the row grows from its start.
            // For example, six cards give pivot x 0 and four cards give 0.5 (centred). The count
            // includes any children the parent already had.
            if (parent.childCount > 5)
            {
                rectTransfrom.pivot = new Vector2(0, rectTransfrom.pivot.y);
            }
            else
            {
                rectTransfrom.pivot = new Vector2(0.5f, rectTransfrom.pivot.y);
            }
        }
        
        
        private void OnAccountSelected(Guid guid)
        {
            buttonPressed.GetComponent<ButtonPosNegFeedback>().PositiveFeedback(false, 1.1f);
            OnAccount?.Invoke(guid);
        }

        private void OnNewAccountSelected()
        {
            newAccountButton.GetComponent<ButtonPosNegFeedback>().PositiveFeedback(false, 1.1f);
            OnNewAccount?.Invoke();
        }

        public void ShowAvatarSelection(Guid id, IUserDataProvider userDataProvider, IUserService userService)
        {
            // If no profile is found for the id, the current user service profile is used instead.
            UserProfileData profileData = userDataProvider.GetUserProfileByPlayerGuid(id) ?? userService.Profile;
            
            avatarView.SetAccountToEdit(profileData.PlayerGuid.Value);
            avatarView.gameObject.SetActive(true);
        }
    }
}
