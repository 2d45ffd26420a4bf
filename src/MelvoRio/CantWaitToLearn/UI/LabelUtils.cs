using TMPro;
using UnityEngine;

namespace MelvoRio.CantWaitToLearn.UI
{
    public static class LabelUtils
    {
        /// <summary>
        /// The text shown on a button or toggle: its first child text, added as a child "Label"
        /// when it has none.
        /// </summary>
        public static TextMeshProUGUI GetOrCreateLabel(Component control)
        {
            var label = control.GetComponentInChildren<TextMeshProUGUI>(true);
            if (label != null) return label;
            var go = new GameObject("Label");
            go.transform.SetParent(control.transform, false);
            return go.AddComponent<TextMeshProUGUI>();
        }
    }
}
