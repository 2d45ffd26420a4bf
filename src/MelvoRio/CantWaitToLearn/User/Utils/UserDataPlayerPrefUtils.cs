namespace MelvoRio.CantWaitToLearn.User.Utils
{
    /// <summary>
    /// PlayerPrefs keys of the stored user data.
    /// </summary>
    public static class UserDataPlayerPrefUtils
    {
        /// <summary>
        /// One key per programme, told apart by the programme's progress postfix, else by its id.
        /// </summary>
        public static string GetPlayerProgressPlayerPrefKeyForProgramme(Programme.Model.Programme programme)
        {
            return "PlayerProgress_" + (string.IsNullOrEmpty(programme.UserProgressDataPostfix) ? programme.Id : programme.UserProgressDataPostfix);
        }
    }
}
