/*
 * Looks up the homework available to a user in a programme.
 */
using MelvoRio.CantWaitToLearn.TeachersTool.Model;

namespace MelvoRio.CantWaitToLearn.TeachersTool
{
    public interface IHomeworkData
    {
        TaskDTO GetAvailableHomework(string userId, string programmeId);
    }
}
