namespace MelvoRio.CantWaitToLearn.User.Migration
{
    /// <summary>
    /// Project-wide holder for migrations of stored user data; the current data format needs none.
    /// </summary>
    public class UserDataMigrator
    {
    }
}
