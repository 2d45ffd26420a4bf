namespace ALVERIX.Utils
{
    /// <summary>
    /// Holds one current state; setting a new one unsets the previous first.
    /// </summary>
    public abstract class StateManager<TContext> where TContext : StateManager<TContext>
    {
        public State<TContext> CurrentState { get; private set; }

        public void SetState(State<TContext> state)
        {
            CurrentState?.Unset();
            CurrentState = state;
            if (state == null) return;
            state.Context = (TContext)this;
            state.Set();
        }
    }
}
