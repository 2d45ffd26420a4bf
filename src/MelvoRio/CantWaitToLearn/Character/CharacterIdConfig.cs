/*
 * Asset that identifies a character by its own asset name and holds a CharacterType set in the
 * inspector.
 */
using UnityEngine;

namespace MelvoRio.CantWaitToLearn.Character
{
    [CreateAssetMenu(fileName = "CharacterX", menuName = "Streetwise/Create Character ID")]
    public class CharacterIdConfig : ScriptableObject
    {
        public string Id => name;

        [SerializeField]
        protected CharacterType type;

        public CharacterType Type => type;
    }
}
