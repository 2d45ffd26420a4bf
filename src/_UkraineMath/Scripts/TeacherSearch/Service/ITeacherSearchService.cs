/*
 * Declares async calls for finding teacher profiles by a code, sending a request from a student to
 * a teacher, and fetching a resource as an array of T.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.User.Models;

namespace _UkraineMath.Scripts.TeacherSearch.Service
{
    public interface ITeacherSearchService
    {
        UniTask<ProfileInfo[]> FindTeacherByCodeAsync(string code);
        UniTask<string> AddStudentRequest(string studentUuid, string teacherUuid);
        UniTask<T[]> GetArrayAsync<T>(string resource, Dictionary<string, string> @params = null) where T : class;
    }
}
