/*
 * Shows the avatars from the avatar provider one at a time for a single account and writes the
 * chosen id to that account's stored profile. SetAccountToEdit must run before confirming, since
 * it sets the account guid and shows the first avatar. Awake connects the two buttons once.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Gameworld;
using MelvoRio.CantWaitToLearn.User.Providers;
using Zenject;

namespace MelvoRio.CantWaitToLearn.UserSelection
{
    /// <summary>
    /// Lets an account without an avatar pick one: the next button steps through the avatars, the
    /// confirm button saves the shown one to the profile and raises ConfirmButtonClicked.
    /// </summary>
    public class AvatarSelectionView : MonoBehaviour
    {
        [SerializeField] private Image avatarImage;
        [SerializeField] private Button nextAvatarButton;
        [SerializeField] private Button confirmButton;

        [Inject] private IUserDataProvider userDataProvider;
        [Inject] private AvatarImageProvider avatarImageProvider;

        public event Action<Guid> ConfirmButtonClicked;

        private Guid accountGuid;
        private int avatarIndex;

        /// <summary>
        /// Null when the index is past the end, for example when there are no avatar ids.
        /// </summary>
        private string SelectedAvatarId => avatarImageProvider.AvatarIds.ElementAtOrDefault(avatarIndex);

        private void Awake()
        {
            nextAvatarButton.onClick.AddListener(ShowNextAvatar);
            confirmButton.onClick.AddListener(() => Confirm().Forget());
        }

        public void SetAccountToEdit(Guid guid)
        {
            accountGuid = guid;
            avatarIndex = 0;
            avatarImage.sprite = avatarImageProvider.GetAvatarSpriteById(SelectedAvatarId);
        }

        private void ShowNextAvatar()
        {
            // Wraps around: with 3 avatars, index 2 goes to 0. Math.Max keeps the modulus at least
            // 1, so with no avatars the index stays 0 instead of dividing by zero.
            avatarIndex = (avatarIndex + 1) % Math.Max(1, avatarImageProvider.AvatarIds.Count());
            avatarImage.sprite = avatarImageProvider.GetAvatarSpriteById(SelectedAvatarId);
        }

        private async UniTaskVoid Confirm()
        {
            var profile = userDataProvider.GetUserProfileByPlayerGuid(accountGuid);
            profile.PlayerAvatarId.Value = SelectedAvatarId;
            await userDataProvider.SaveUserProfile(accountGuid, profile);
            // The view hides itself first and only then raises the event, so listeners see it
            // inactive.
            gameObject.SetActive(false);
            ConfirmButtonClicked?.Invoke(accountGuid);
        }
    }
}
