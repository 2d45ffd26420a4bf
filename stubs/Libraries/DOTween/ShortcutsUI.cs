// Stand-in for DOTween's UI module shortcuts (CanvasGroup.DOFade, Graphic.DOFade/DOColor).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        public static TweenerCore<float> DOFade(this CanvasGroup target, float endValue, float duration) =>
            Plug.Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);

        public static TweenerCore<float> DOFade(this Graphic target, float endValue, float duration) =>
            Plug.Float(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration);

        public static TweenerCore<Color> DOColor(this Graphic target, Color endValue, float duration) =>
            Plug.Color(target, () => target.color, c => target.color = c, endValue, duration);
    }
}
