using Syvovo.Events;

namespace Syvovo.DebugMenu.Events
{
    /// <summary>
    /// Sent from the debug menu to complete the running interaction at once.
    /// </summary>
    public class CompleteInteractionEvent : AbstractEvent
    {
    }
}
