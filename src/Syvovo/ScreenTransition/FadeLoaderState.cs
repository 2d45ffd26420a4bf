/*
 * Fade loader states: none, hidden, animating or shown.
 */
namespace Syvovo.ScreenTransition
{
    public enum FadeLoaderState
    {
        None,
        Hidden,
        Animating,
        Shown
    }
}
