using UniRx;

namespace MelvoRio.CantWaitToLearn.Service
{
    public enum ViewType
    {
        Home
    }

    public enum NavigationMenuStyle
    {
        Visible,
        Hidden
    }

    /// <summary>
    /// Keeps the current view; every view of the game shows the navigation menu.
    /// </summary>
    public class ViewService
    {
        public ReactiveProperty<ViewType> CurrentViewRX { get; } = new ReactiveProperty<ViewType>(ViewType.Home);

        public NavigationMenuStyle GetNavigationMenuStyle(ViewType view)
        {
            return NavigationMenuStyle.Visible;
        }

        public void GoToView(ViewType view)
        {
            CurrentViewRX.Value = view;
        }
    }
}
