namespace MelvoRio.CantWaitToLearn.Storage
{
    /// <summary>
    /// Shared-key access to the storage account.
    /// </summary>
    public interface IAzureContainerStorageSettings
    {
        string AccountName { get; }
        string AccountKey { get; }
    }
}
