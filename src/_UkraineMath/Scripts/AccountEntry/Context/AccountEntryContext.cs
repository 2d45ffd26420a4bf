/*
 * Carries one flag telling the account entry screen whether teachers must confirm their password.
 */
namespace _UkraineMath.Scripts.AccountEntry.Context
{
    public class AccountEntryContext
    {
        public bool RequirePasswordCheck;
    }
}
