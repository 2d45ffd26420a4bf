/*
 * Drives an on-screen tutorial character. Init stores its type, position offset and bubble fade
 * time, and forwards its button clicks as OnRepeatClicked. Say shows a speech bubble and a
 * speaking animation while a list of clips plays, then clears both and pauses 200 ms. Show and
 * Hide fade the whole character, SetAnchoredPosition places it against the left or right anchor,
 * and Dispose stops the audio.
 */
using System;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Interactions.Shared.Feedback;

namespace ALVERIX.Tutorial
{
    public class EscortCharacter : MonoBehaviour, IDisposable
    {
        [SerializeField]
        private RectTransform _rectTransform;
        [SerializeField]
        private CanvasGroup _canvasGroup;
        [SerializeField]
        private Animator _animator;
        [SerializeField]
        protected SequenceAudioSource _sequenceAudioSource;
        [SerializeField]
        protected SpeechBubble _speechBubble;
        [SerializeField]
        private Button _button;

        /// <summary>
        /// Hash of the animator bool that Say turns on and off; it is recomputed on each read.
        /// </summary>
        private int IsSpeakingHash => Animator.StringToHash("isSpeaking");

        private float _positionOffset;
        public event Action OnRepeatClicked;

        public EscortCharacterType Type { get; private set; }
        public RectTransformAnchorHorizontal HorizontalAnchor { get; set; }

        public void Init(EscortCharacterType type, float speechBubbleFadeTime, float positionOffset)
        {
            Type = type;
            _positionOffset = positionOffset;
            _speechBubble.Init(speechBubbleFadeTime);
            _button.onClick.AddListener(() => OnRepeatClicked?.Invoke());
        }

        /// <summary>
        /// A duration of 0, the default, requests an instant fade.
        /// </summary>
        public UniTask Show(float duration = 0)
        {
            return _canvasGroup.DOFade(1, duration).ToUniTask();
        }

        public UniTask Hide(float duration = 0)
        {
            return _canvasGroup.DOFade(0, duration).ToUniTask();
        }

        /// <summary>
        /// The bubble is hidden and the animation stopped only after every clip has played,
        /// followed by a 200 ms pause on the Update loop that the token can cancel.
        /// </summary>
        public virtual async UniTask Say(AudioClip[] audioClips, string text, RectTransformAnchorHorizontal horizontalAnchor,
            System.Threading.CancellationToken cancellationToken, Vector2 offset)
        {
            HorizontalAnchor = horizontalAnchor;
            _animator.SetBool(IsSpeakingHash, true);
            _speechBubble.Show(text, horizontalAnchor, offset);
            await _sequenceAudioSource.Play(audioClips, cancellationToken);
            
            _speechBubble.Hide();
            _animator.SetBool(IsSpeakingHash, false);
            await UniTask.Delay(200, false, PlayerLoopTiming.Update, cancellationToken);
        }

        public void SetAnchoredPosition(RectTransformAnchorHorizontal anchor)
        {
            // Half the width plus _positionOffset: with width 300 and an offset of 20, Left gives
            // x = 170 and Right gives -170, while any other anchor gives 0.
            float offset = _rectTransform.sizeDelta.x / 2;
            float pos = 0;
            if (anchor == RectTransformAnchorHorizontal.Left) pos = offset + _positionOffset;
            if (anchor == RectTransformAnchorHorizontal.Right) pos = -offset - _positionOffset;

            SetAnchoredPosition(anchor, pos);
        }
        
        private void SetAnchoredPosition(RectTransformAnchorHorizontal anchor, float pos)
        {
            RectTransformUtils.SetAnchorHorizontal(_rectTransform, anchor);
            _rectTransform.anchoredPosition = new Vector2(pos, _rectTransform.anchoredPosition.y); 
        }

        /// <summary>
        /// Stops the clip sequence only; the bubble, the animation state and the button listener
        /// are left as they are.
        /// </summary>
        public void Dispose()
        {
            _sequenceAudioSource.Stop();
        }
    }
}
