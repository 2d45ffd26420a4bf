/*
 * Shows or hides a panel with an animation.
 */
namespace Syvovo.UIPanel.Animators
{
    public interface IPanelAnimator
    {
        void ShowAnimated();
        void HideAnimated();
    }
}
