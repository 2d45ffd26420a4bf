/*
 * Student version of the registration form, adding where the student plays.
 */
using _UkraineMath.Scripts.Registration.Model;

namespace _UkraineMath.Scripts.StudentRegistration.Model
{
    public class StudentFormModel : RegistrationFormModel
    {
        public PlayingPlace PlayingPlace;
    }
}
