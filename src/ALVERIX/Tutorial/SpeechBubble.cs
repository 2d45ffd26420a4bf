/*
 * Text bubble of a tutorial character. Init hides it and records the bubble image's starting local
 * position. Show sets the text, fades in, offsets the image from that start and mirrors it for a
 * right anchor, and Hide fades it out. Init must run before Show, because the fade time and start
 * position come from it.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ALVERIX.Tutorial
{
    public class SpeechBubble : MonoBehaviour
    {
        [SerializeField] 
        private CanvasGroup _canvasGroup;
        [SerializeField]
        private Image _bubbleImage;
        [SerializeField]
        private TextMeshProUGUI _label;

        private float _fadeTime;
        private Vector3 _bubblePos;
        
        public void Init(float fadeTime)
        {
            _canvasGroup.alpha = 0;
            _fadeTime = fadeTime;
            _bubblePos = _bubbleImage.rectTransform.localPosition;
        }

        public void Show(string text, RectTransformAnchorHorizontal horizontalAnchor, Vector2 offset)
        {
            _label.text = text;
            _canvasGroup.DOFade(1, _fadeTime);

            SetOffsetPosition(offset);
            AdjustScalesBasedOnAnchor(horizontalAnchor);
        }

        private void SetOffsetPosition(Vector2 offset)
        {
            // Offsets are added to the recorded start rather than to the current position: a start
            // of (0, 50, 0) with an offset of (10, -20) gives (10, 30, 0) on every call.
            _bubbleImage.rectTransform.localPosition = new Vector3(_bubblePos.x + offset.x, _bubblePos.y + offset.y, _bubblePos.z);
        }

        private void AdjustScalesBasedOnAnchor(RectTransformAnchorHorizontal anchor)
        {
            // Right gives an x scale of -1 for both the bubble image and the label; every other
            // anchor gives 1.
            int dir = GetScaleModifierFromAnchor(anchor);
            Vector3 scale = Vector3.one;

            scale = new Vector3(scale.x * dir, scale.y, scale.z);
            _bubbleImage.rectTransform.localScale = scale;
            _label.rectTransform.localScale = scale;
        }

        private int GetScaleModifierFromAnchor(RectTransformAnchorHorizontal anchor)
        {
            int dir;
            if (anchor == RectTransformAnchorHorizontal.Right) dir = -1;
            else dir = 1;

            return dir;
        }
        
        public void Hide()
        {
            _canvasGroup.DOFade(0, _fadeTime);
        }
    }
}
