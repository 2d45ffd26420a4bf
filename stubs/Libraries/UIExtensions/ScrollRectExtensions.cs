// Stand-in for Unity UI Extensions' ScrollRect extensions (namespace UnityEngine.UI.Extensions).
namespace UnityEngine.UI.Extensions
{
    public static class ScrollRectExtensions
    {
        // Scrolls to the bottom-left end of the content.
        public static void ScrollToBottom(this ScrollRect scrollRect) => scrollRect.normalizedPosition = new Vector2(0f, 0f);
    }
}
