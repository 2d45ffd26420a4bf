/*
 * Page states: none, animating, hidden or visible.
 */
namespace MelvoRio.CantWaitToLearn.NarrativeCutscene.View
{
    public enum PageState
    {
        None,
        Animating,
        Hidden,
        Visible
    }
}
