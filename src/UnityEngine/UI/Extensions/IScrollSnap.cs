/*
 * Internal snap-scroll contract: change or read the page, toggle lerp, and start a screen change.
 */
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
    internal interface IScrollSnap
    {
        void ChangePage(int page);
        void SetLerp(bool value);
        int CurrentPage();
        void StartScreenChange();
    }
}
