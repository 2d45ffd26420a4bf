/*
 * The teacher form reuses the shared registration form fields without adding any.
 */
namespace _UkraineMath.Scripts.TeacherRegistration.Model
{
    public class TeacherFormModel : Registration.Model.RegistrationFormModel
    {

    }

}
