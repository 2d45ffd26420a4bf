/*
 * Scroll direction, vertical or horizontal; Vertical is the zero default.
 */
using UnityEngine;


namespace UnityEngine.UI.Extensions
{
    public enum ScrollDirection
    {
        Vertical,
        Horizontal
    }
}
