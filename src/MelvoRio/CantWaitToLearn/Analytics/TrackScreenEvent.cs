using Syvovo.Events;

namespace MelvoRio.CantWaitToLearn.Analytics
{
    /// <summary>
    /// Reports that a screen was opened, by its AnalyticsHelper.Screens name.
    /// </summary>
    public class TrackScreenEvent : AbstractEvent
    {
        public string ScreenName { get; }

        public TrackScreenEvent(string screenName)
        {
            ScreenName = screenName;
        }
    }
}
