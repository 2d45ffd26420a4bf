/*
 * Plain record that links a student to a class and carries its own uuid.
 */
namespace MelvoRio.CantWaitToLearn.TeachersTool.Model
{
    public class PostClassUserDTO
    {
        public string uuid;
        public string classId;
        public string studentId;
    }
}
