namespace Syvovo.Events
{
    /// <summary>
    /// Base of every event sent through an IEventDispatcher. Clone gives a shallow copy unless a
    /// subclass overrides it.
    /// </summary>
    public abstract class AbstractEvent
    {
        public virtual AbstractEvent Clone()
        {
            return (AbstractEvent)MemberwiseClone();
        }
    }
}
