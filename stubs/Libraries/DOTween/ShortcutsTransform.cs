// Stand-in for DOTween's shortcut extensions on Transform and RectTransform (DOMove, DOScale, DORotate,
// DOPunchScale, DOBlendable*, DOAnchorPos, DOSizeDelta, DOKill).
using UnityEngine;

namespace DG.Tweening
{
    internal static class Plug
    {
        public static TweenerCore<float> Float(object target, System.Func<float> get, System.Action<float> set, float end, float duration) =>
            new TweenerCore<float>(target, get, set, end, duration, (a, b, k) => a + (b - a) * k, (a, b) => a + b);

        public static TweenerCore<Vector2> Vector2(object target, System.Func<Vector2> get, System.Action<Vector2> set, Vector2 end, float duration) =>
            new TweenerCore<Vector2>(target, get, set, end, duration, UnityEngine.Vector2.LerpUnclamped, (a, b) => a + b);

        public static TweenerCore<Vector3> Vector3(object target, System.Func<Vector3> get, System.Action<Vector3> set, Vector3 end, float duration) =>
            new TweenerCore<Vector3>(target, get, set, end, duration, UnityEngine.Vector3.LerpUnclamped, (a, b) => a + b);

        public static TweenerCore<Color> Color(object target, System.Func<Color> get, System.Action<Color> set, Color end, float duration) =>
            new TweenerCore<Color>(target, get, set, end, duration, UnityEngine.Color.LerpUnclamped, (a, b) => a + b);

        public static Vector3 Snap(Vector3 v) => new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
    }

    public static partial class ShortcutExtensions
    {
        /// <summary>
        /// DOTween's own shortcuts return TweenerCore with three type arguments (for DOMove,
        /// TweenerCore&lt;Vector3, Vector3, VectorOptions&gt;). Here they return the one-argument
        /// TweenerCore&lt;T&gt;, so code that names the three-argument type does not match these.
        /// </summary>
        public static TweenerCore<Vector3> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Plug.Vector3(target, () => target.position, v => target.position = snapping ? Plug.Snap(v) : v, endValue, duration);

        public static TweenerCore<Vector3> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Plug.Vector3(target, () => target.localPosition, v => target.localPosition = snapping ? Plug.Snap(v) : v, endValue, duration);

        public static TweenerCore<float> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Plug.Float(target, () => target.localPosition.y, y =>
            {
                var p = target.localPosition;
                p.y = snapping ? Mathf.Round(y) : y;
                target.localPosition = p;
            }, endValue, duration);

        public static TweenerCore<Vector3> DOScale(this Transform target, Vector3 endValue, float duration) =>
            Plug.Vector3(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static TweenerCore<Vector3> DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static TweenerCore<float> DOScaleX(this Transform target, float endValue, float duration) =>
            Plug.Float(target, () => target.localScale.x, x => { var s = target.localScale; s.x = x; target.localScale = s; }, endValue, duration);

        public static TweenerCore<float> DOScaleY(this Transform target, float endValue, float duration) =>
            Plug.Float(target, () => target.localScale.y, y => { var s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration);

        /// <summary>
        /// DOTween's DORotate returns TweenerCore&lt;Quaternion, Vector3, QuaternionOptions&gt;;
        /// here it returns RotationTweener.
        /// </summary>
        public static RotationTweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            new RotationTweener(target, () => target.rotation, q => target.rotation = q, endValue, duration, mode);

        public static RotationTweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            new RotationTweener(target, () => target.localRotation, q => target.localRotation = q, endValue, duration, mode);

        // vibrato: oscillations over the duration; elasticity (0..1): how far it swings back past the start.
        public static PunchTweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            new PunchTweener(target, () => target.localScale, v => target.localScale = v, punch, duration, vibrato, elasticity);

        /// <summary>
        /// The snapping argument is ignored here, so moves are never rounded. DOTween's
        /// DOBlendableMoveBy rounds them when snapping is true.
        /// </summary>
        public static BlendableTweener DOBlendableMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false) =>
            new BlendableTweener(target, () => target.position, v => target.position = v, byValue, duration);

        public static BlendableTweener DOBlendableScaleBy(this Transform target, Vector3 byValue, float duration) =>
            new BlendableTweener(target, () => target.localScale, v => target.localScale = v, byValue, duration);

        public static TweenerCore<Vector2> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            Plug.Vector2(target, () => target.anchoredPosition, v => target.anchoredPosition = snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v, endValue, duration);

        public static TweenerCore<Vector2> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            Plug.Vector2(target, () => target.sizeDelta, v => target.sizeDelta = snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v, endValue, duration);

        // Kills the tweens whose target is this component; returns how many.
        public static int DOKill(this Component target, bool complete = false) => DOTween.KillByTarget(target, complete);
    }
}
