using Syvovo.Events;

namespace MelvoRio.CantWaitToLearn.AppSupport
{
    /// <summary>
    /// Asks for an error that blocks the app, given by localization keys; CanClose says whether
    /// the user may dismiss it.
    /// </summary>
    public class BlockingErrorEvent : AbstractEvent
    {
        public string TitleKey { get; }
        public string MessageKey { get; }
        public bool CanClose { get; }

        public BlockingErrorEvent(string titleKey, string messageKey, bool canClose)
        {
            TitleKey = titleKey;
            MessageKey = messageKey;
            CanClose = canClose;
        }
    }
}
