/*
 * Plain field holders for the login form and the password-restore form.
 */
namespace _UkraineMath.Scripts.Login.Model
{
    public class LoginFormModel
    {
        public string Email;
        public string Password;
    }

    public class RestorePasswordFormModel
    {
        public string Email;
        public string Token;
        public string Password;
    }
}
