/*
 * Declares a registration service class with no members.
 */
namespace _UkraineMath.Scripts.StudentRegistration.Services
{
    public class RegistrationService
    {
    }
}
