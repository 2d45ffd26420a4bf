namespace ALVERIX.Utils
{
    /// <summary>
    /// One state of a StateManager; Context is the manager that set it.
    /// </summary>
    public abstract class State<TContext>
    {
        public TContext Context { get; internal set; }

        public abstract void Set();
        public abstract void Unset();
    }
}
