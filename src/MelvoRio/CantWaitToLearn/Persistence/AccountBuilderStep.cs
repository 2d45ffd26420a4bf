namespace MelvoRio.CantWaitToLearn.Persistence
{
    /// <summary>
    /// Where AccountBuilder is in building an account.
    /// </summary>
    public enum AccountBuilderStep
    {
        None,
        Started,
        Done
    }
}
