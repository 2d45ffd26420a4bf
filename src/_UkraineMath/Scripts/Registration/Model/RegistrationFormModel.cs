/*
 * Holds the values a registration form collects, from agreement and credentials to age, gender,
 * avatar and programme enrollments, as plain public fields.
 */
using System.Collections.Generic;
using MelvoRio.CantWaitToLearn.User.Controllers;

namespace _UkraineMath.Scripts.Registration.Model
{
    public class RegistrationFormModel
    {
        public bool Agreement;
        public string Name;
        public string Password;
        public string Email;
        public int Age;
        public string Gender;
        public string AvatarId;
        public List<ProgrammeEnrollment> Enrollments;
    }
}
