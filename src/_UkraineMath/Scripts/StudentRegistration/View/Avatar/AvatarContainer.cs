/*
 * Fills _content with one prefab copy per id from avatarImageProvider and keeps at most one tile
 * marked as selected. A tile click goes through OnAvatarSelected, which records the tile in
 * selectedAvatar and raises AvatarSelected again for outside listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Gameworld;
using Zenject;

namespace _UkraineMath.Scripts.StudentRegistration.View.Avatar
{
    /// <summary>
    /// Builds one tile per avatar of the AvatarImageProvider and keeps a single one selected.
    /// </summary>
    public class AvatarContainer : MonoBehaviour
    {
        [SerializeField] private AvatarItemView _avatarItemPrefab;
        [SerializeField] private Transform _content;

        [Inject] private AvatarImageProvider avatarImageProvider;

        private readonly List<AvatarItemView> _items = new List<AvatarItemView>();

        public AvatarItemView selectedAvatar;

        public event Action<AvatarItemView> AvatarSelected;

        /// <summary>
        /// Rebuilds the tiles and clears the selection.
        /// </summary>
        public void Initialize()
        {
            // Calling Initialize again destroys the earlier tiles first, so tiles never pile up.
            _items.ForEach(i => Destroy(i.gameObject));
            _items.Clear();

            foreach (var avatarId in avatarImageProvider.AvatarIds)
            {
                var item = Instantiate(_avatarItemPrefab, _content);
                item.name = avatarId;
                item.gameObject.SetActive(true);
                item.SetAvatarId(avatarId);
                item.SetAvatarImage(avatarImageProvider.GetAvatarSpriteById(avatarId));
                item.SetSelected(false);
                item.AvatarSelected += OnAvatarSelected;
                _items.Add(item);
            }

            selectedAvatar = null;
            // Listeners receive null to mean that nothing is chosen, so they must handle a null
            // view.
            AvatarSelected?.Invoke(null);
        }

        private void OnAvatarSelected(AvatarItemView view)
        {
            selectedAvatar = view;
            // Unmarks every other tile; clicking the tile that is already selected raises the
            // event again with the same view.
            _items.ForEach(i => i.SetSelected(i == view));
            AvatarSelected?.Invoke(view);
        }
    }
}
