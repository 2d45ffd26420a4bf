/*
 * Tutorial character whose Say drives an ExerciseCharacterView instead of the animator bool. It
 * switches to the Talk animation while the bubble is shown and the clips play, then hides the
 * bubble, returns to Idle and waits 200 ms. All other behaviour comes from the base class.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Interactions.Shared.Feedback;

namespace ALVERIX.Tutorial
{
    public class EscortCharacterSophia : EscortCharacter
    {
        [SerializeField]
        private ExerciseCharacterView _characterView;

        public override async UniTask Say(AudioClip[] audioClips, string text, RectTransformAnchorHorizontal horizontalAnchor,
            System.Threading.CancellationToken cancellationToken, Vector2 offset)
        {
            HorizontalAnchor = horizontalAnchor;
            _characterView.PlayAnimation(CharacterAnim.Talk);
            _speechBubble.Show(text, horizontalAnchor, offset);
            await _sequenceAudioSource.Play(audioClips, cancellationToken);
            
            _speechBubble.Hide();
            _characterView.PlayAnimation(CharacterAnim.Idle);
            await UniTask.Delay(200, false, PlayerLoopTiming.Update, cancellationToken);
        }
    }
}
