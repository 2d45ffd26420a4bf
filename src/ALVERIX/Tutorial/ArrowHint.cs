/*
 * Places a UI arrow at a world point and animates it as a hint: after a delay it fades in, while
 * its scale pulses in an endless loop. Both tweens take this instance as their id, so Hide can
 * stop them together before turning the object off.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using ALVERIX.Utils;

namespace ALVERIX.Tutorial
{
    public class ArrowHint : MonoBehaviour
    {
        [SerializeField] private RectTransform _rectTransform;
        [SerializeField] private Image _arrow;
        [SerializeField] private float _animationTime = 1;

        private void Awake()
        {
            gameObject.SetActive(false);
        }

        public void Show(Vector3 pos, Vector3 offset, Vector3 angle)
        {
            gameObject.SetActive(true);

            var worldPos = pos;
            // The world point becomes a point in the parent's space, and the offset is added
            // there.
            var localPos = _rectTransform.parent.InverseTransformPoint(worldPos);
            _rectTransform.anchoredPosition = localPos + offset;
            _rectTransform.localEulerAngles = angle;

            PlayHintAnimation();
        }

        public void Hide()
        {
            // Killing by this id stops both sequences, including the endless loop.
            DOTween.Kill(this);
            _arrow.DOFade(0, _animationTime / 2);

            gameObject.SetActive(false);
        }

        //Private........................................................
        private void PlayHintAnimation()
        {
            var animationTime = _animationTime / 2;
            // Alpha starts at zero on every Show, so the arrow always fades in from invisible.
            _arrow.SetAlpha(0);

            DOTween.Sequence().SetId(this)
                .AppendInterval(animationTime)
                .Append(_arrow.DOFade(1, animationTime))
                .Play();

            // With _animationTime 1, one cycle shrinks for 0.5s, grows for 0.5s and then waits 1s,
            // so it takes 2s and repeats forever.
            DOTween.Sequence().SetId(this)
                .Append(_rectTransform.DOScale(0.8f, animationTime))
                .Append(_rectTransform.DOScale(1f, animationTime))
                .AppendInterval(_animationTime)
                .SetLoops(-1)
                .Play();
        }
    }
}
