/*
 * Darkens the screen around a UI element: a cutout rect is moved and sized over the target, a
 * full-screen fade image fades to FadeValue, and an optional config sets the action text and a
 * pulsing cursor hint. ShowFor works out position and size from a target, Show applies them
 * animated or at once, and Hide resets everything. Every tween carries this object as its id, so
 * Hide can kill them together, including the endlessly looping cursor pulse.
 */
using ALVERIX.Utils;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ALVERIX.Tutorial
{
    public class FocusMask : MonoBehaviour
    {
        public float FadeValue = .85f;
        public float FadeTime = 1f;
        public float AnimationTime = 1f;
        /// <summary>
        /// Margin added to the larger side of the target when its size is not kept.
        /// </summary>
        public float OffsetAroundTransform = 50f;

        [SerializeField]
        private RectTransform _rectTransform;
        [SerializeField]
        private Image _cutout;
        [SerializeField]
        private Image _fade;
        [SerializeField]
        private Image _cursorHint;
        [SerializeField]
        private Sprite _circleSprite;
        [SerializeField]
        private Sprite _squareSprite;
        [SerializeField]
        private TextMeshProUGUI _actionText;
        [SerializeField]
        private RectTransform _hintTransform;
        [SerializeField]
        private RectTransform _actionTextTransform;

        public void ShowFor(RectTransform target, bool keepOriginalSize, bool squareCutout, FocusMaskConfigSO config, bool immediately = false)
        {
            // The target's world position is converted into local coordinates of this mask's
            // parent.
            Vector2 pos = GetAnchoredPosition(target, _rectTransform.parent as RectTransform);
            Vector2 size = target.rect.size;

            // A 200 by 120 target with OffsetAroundTransform 50 becomes a 250 by 250 square, sized
            // from the larger side plus the margin.
            if (!keepOriginalSize)
            {
                float bigger = size.x;
                if (size.y > bigger)
                {
                    bigger = size.y;
                }

                size = (bigger + OffsetAroundTransform) * Vector2.one;
            }

            // With no config, the text and cursor placement from the previous call stay as they
            // were.
            if (config != null)
            {
                SetConfiguration(config);
            }

            Show(pos, size, squareCutout, immediately);
        }

        private void SetConfiguration(FocusMaskConfigSO config)
        {
            _actionText.text = config.ActionText;
            _hintTransform.anchoredPosition = config.CursorOffset;
            _hintTransform.eulerAngles = new Vector3(0, 0, config.CursorAngle);
            _actionTextTransform.anchoredPosition = config.TextPosition;
        }

        public void Show(Vector2 anchoredPosition, Vector2 size, bool squareCutout,  bool immediately = false)
        {
            _cutout.sprite = squareCutout ? _squareSprite : _circleSprite;
            StretchFade();
            SetPosition(anchoredPosition);

            // The instant path sets alpha and size and returns before the action text is turned on
            // or the cursor animation starts.
            if (immediately)
            {
                _fade.SetAlpha(FadeValue);
                _rectTransform.sizeDelta = size;
                return;
            }

            _fade.SetAlpha(0);
            _fade.DOFade(FadeValue, FadeTime).SetId(this);
            _rectTransform.DOSizeDelta(size, AnimationTime).SetId(this);
            _actionText.gameObject.SetActive(true);
            
            PlayCursorHintAnimation();
        }

        public void Hide(bool immediately = false)
        {
            // Kills every tween tagged with this object, so a running Show animation cannot
            // overwrite the reset below.
            DOTween.Kill(this);
            SetPosition(Vector2.zero);
            _hintTransform.anchoredPosition = Vector2.zero;
            _actionTextTransform.anchoredPosition = Vector2.zero;
            _actionText.gameObject.SetActive(false);
            _cursorHint.SetAlpha(0);
            
            if (immediately)
            {
                _fade.SetAlpha(0);
                _rectTransform.sizeDelta = Vector2.zero;
                return;
            }

            _fade.DOFade(0, FadeTime).SetId(this);
            _rectTransform.DOSizeDelta(Vector2.zero, AnimationTime).SetId(this);
        }

        private void Awake()
        {
            _cursorHint.SetAlpha(0);
            _actionText.gameObject.SetActive(false);
        }

        /// <summary>
        /// Moves the fade by the opposite amount: a value of (100, 40) puts the cutout at (100, 40)
        /// and the fade at (-100, -40).
        /// </summary>
        private void SetPosition(Vector2 value)
        {
            _rectTransform.anchoredPosition = value;
            _fade.rectTransform.anchoredPosition = -value;
        }

        private void StretchFade()
        {
            if (_rectTransform == null || _fade == null)
            {
                return;
            }

            // Covers the screen with a margin: on a 1920 by 1080 screen the fade becomes 2920 by
            // 1580.
            _fade.rectTransform.sizeDelta = new Vector2(Screen.width + 1000, Screen.height + 500);
        }

        private Vector2 GetAnchoredPosition(RectTransform source, RectTransform targetParent)
        {
            Vector3 position = source.position;
            return targetParent.InverseTransformPoint(position);
        }

        /// <summary>
        /// With the default times of 1 s, the cursor stays hidden for 1 s and then fades in over
        /// the next second. Meanwhile its scale goes from 1 to 0.8 and back to 1 within 1 s, then
        /// rests 1 s, repeating until killed.
        /// </summary>
        private void PlayCursorHintAnimation()
        {
            float halfTime = AnimationTime / 2;
            _cursorHint.SetAlpha(0);
            _cursorHint.rectTransform.localScale = Vector3.one;

            DOTween.Sequence()
                .SetId(this)
                .AppendInterval(FadeTime)
                .Append(_cursorHint.DOFade(1, FadeTime))
                .Play();
            
            DOTween.Sequence()
                .SetId(this)
                .Append(_cursorHint.rectTransform.DOScale(.8f, halfTime))
                .Append(_cursorHint.rectTransform.DOScale(1, halfTime))
                .AppendInterval(AnimationTime)
                .SetLoops(-1)
                .Play();
        }
    }
}
