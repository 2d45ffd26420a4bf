/*
 * A paged panel with its current page, an awaitable move to a page, and a switch for its controls.
 */
using Cysharp.Threading.Tasks;

namespace MelvoRio.CantWaitToLearn.Shared
{
    public interface IPageSwiper
    {
        int CurrentPage { get; }
        void Initialize();
        UniTask MovePanelToIndex(int index, bool instant = false);
        void SetInteractivity(bool interactive);
    }
}
