/*
 * Changes only the alpha of a UI Graphic's colour.
 */
using UnityEngine.UI;

namespace ALVERIX.Utils
{
    public static class GraphicExtensions
    {
        public static void SetAlpha(this Graphic graphic, float alpha)
        {
            // Color is a struct, so it is copied, changed and assigned back.
            var color = graphic.color;
            color.a = alpha;
            graphic.color = color;
        }
    }
}
