using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MelvoRio.CantWaitToLearn.Gameworld
{
    /// <summary>
    /// The avatars a player can pick; an avatar's id is its sprite's name.
    /// </summary>
    public class AvatarImageProvider : MonoBehaviour
    {
        [SerializeField] private List<Sprite> _avatars = new List<Sprite>();

        public IEnumerable<string> AvatarIds => _avatars.Where(s => s != null).Select(s => s.name);

        /// <summary>
        /// Null when no avatar has that id.
        /// </summary>
        public Sprite GetAvatarSpriteById(string avatarId)
        {
            return _avatars.FirstOrDefault(s => s != null && s.name == avatarId);
        }
    }
}
