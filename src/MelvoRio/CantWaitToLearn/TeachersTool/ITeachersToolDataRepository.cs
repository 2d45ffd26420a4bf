using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;

namespace MelvoRio.CantWaitToLearn.TeachersTool
{
    /// <summary>
    /// The teacher's side of the teacher-tool service: a cached dataset and the writes that mirror it.
    /// </summary>
    public interface ITeachersToolDataRepository : IProgressData
    {
        TeachersData Data { get; }
        string TeacherId { get; }
        UniTask<TeachersData> FetchDataAsync();
        void PostClass(ClassDTO classInfo);
        void PostClassUsers(IEnumerable<ClassUser> classesAndUsers);
        void DeleteClass(ClassDTO data);
        void DeleteClassAndUsers(string classId);
        void DeleteUserFromClass(string classId, string studentId);
        UniTask DeleteTeachersInvite(string teacherId, string studentId);
        void PostHomework(TaskDTO task);
        void DeleteHomework(TaskDTO taskInfo);
    }
}
