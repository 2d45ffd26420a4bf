namespace MelvoRio.CantWaitToLearn.Utils
{
    /// <summary>
    /// Keys of the text values kept in PlayerPrefs; the name is the stored key.
    /// </summary>
    public enum PlayerPrefStrings
    {
        PlayerProfile,
    }
}
