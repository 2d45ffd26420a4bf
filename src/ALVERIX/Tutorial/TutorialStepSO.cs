/*
 * Asset for one narrated step: the speaking character, its side, speech bubble offset, multi-line
 * text and audio clips.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace ALVERIX.Tutorial
{
    [CreateAssetMenu(fileName = "New Tutorial Step", menuName = "Tutorial Step")]
    public class TutorialStepSO : ScriptableObject
    {
        public EscortCharacterType CharacterType;
        public RectTransformAnchorHorizontal HorizontalAnchor;
        public Vector2 BubbleOffset;
        [Multiline]
        public string Text;
        public AudioClip[] AudioClips;
    }
}
