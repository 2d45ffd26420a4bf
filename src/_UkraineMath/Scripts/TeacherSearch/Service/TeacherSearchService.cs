/*
 * Finds teacher profiles by making two REST calls in sequence. The code matches a user through the
 * FastSearchId query, and that user's UUID then selects the profiles. Only the first matching user
 * is used. A failed request at either step returns null, while a successful profile list is
 * returned as it is, even when empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.User.Models;
using Proyecto26;

namespace _UkraineMath.Scripts.TeacherSearch.Service
{
    public class TeacherSearchService : ITeacherSearchService
    {
        private const string EndPoint = "http://localhost:3000";
        
        public async UniTask<ProfileInfo[]> FindTeacherByCodeAsync(string code)
        {
            var resource = "/Users";
            var parameter = new Dictionary<string, string>
            {
                {"FastSearchId", code},
            };
                
            // A failed request yields a null array here, which is treated as no user found.
            var user = (await GetArrayAsync<UserInfo>(resource, parameter))?.FirstOrDefault();
            if (user == null)
            {
                return null;
            }

            resource = "/Profiles";
            parameter = new Dictionary<string, string>
            {
                {"UUID", user.UUID.ToString()},
            };

            // A failed request gives null here, because GetArrayAsync maps errors to null.
            var profiles = await GetArrayAsync<ProfileInfo>(resource, parameter);
            if (profiles == null)
            {
                return null;
            }

            return profiles;
        }

        public UniTask<string> AddStudentRequest(string studentUuid, string teacherUuid)
        {
            // This implementation makes no add request; callers bound to it get
            // NotSupportedException.
            throw new NotSupportedException();
        }

        public UniTask<T[]> GetArrayAsync<T>(string resource, Dictionary<string, string> @params = null) where T : class
        {
            var tcs = new UniTaskCompletionSource<T[]>();

            RestClient
                .GetArray<T>(new RequestHelper()
                {
                    Uri = EndPoint + resource,
                    Params = @params ?? new Dictionary<string, string>()
                })
                .Then(response => { tcs.TrySetResult(response); })
                .Catch(exception =>
                {
                    // Errors complete the task with null instead of faulting it, so awaiting
                    // callers never see the exception.
                    tcs.TrySetResult(null);
                });

            return tcs.Task;
        }
    }
}
