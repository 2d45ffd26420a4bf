/*
 * Declares plain data classes for a user, a login token, a profile and a teacher request, made
 * only of public get/set properties with no logic.
 */
namespace _UkraineMath.Scripts.Remote.User
{
    public class RemoteUserDTO
    {
        public string uuid { get; set; }
        public string email { get; set; }
        public string role { get; set; }
        public string username { get; set; }
        public string code { get; set; }
    }

    public class LoginResponseDto
    {
        public string token { get; set; }
    }

    public class RemoteProfileDTO
    {
        public string uuid { get; set; }
        /// <summary>
        /// Agreement is a string here, while RegistrationFormModel holds it as a bool.
        /// </summary>
        public string agreement { get; set; }
        public string name { get; set; }
        public int age { get; set; }
        public string gender { get; set; }
        public string avatarId { get; set; }
        public string StartingProgramme { get; set; }
        public int StartingGrade { get; set; }
        /// <summary>
        /// Enrollments are one string here, unlike the list in RegistrationFormModel.
        /// </summary>
        public string enrollments { get; set; }
    }
    
    public class TeacherRequestDTO
    {
        public string studentUuid { get; set; }
        public string teacherUuid { get; set; }
    }
}
