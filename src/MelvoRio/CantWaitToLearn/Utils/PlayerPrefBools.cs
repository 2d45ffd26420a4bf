namespace MelvoRio.CantWaitToLearn.Utils
{
    /// <summary>
    /// Keys of the yes/no values kept in PlayerPrefs; the name is the stored key.
    /// </summary>
    public enum PlayerPrefBools
    {
        QueueCleanUnusedContentAtStartup,
        HasCompletedSetup,
        IsDebugLocalContentActivated,
    }
}
