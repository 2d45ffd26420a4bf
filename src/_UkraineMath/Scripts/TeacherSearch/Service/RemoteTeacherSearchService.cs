/*
 * Implements teacher search over a remote repository. A code lookup returns repository profiles
 * mapped into ProfileInfo, and a student request is passed on unchanged. A separate generic helper
 * fetches arrays over REST and turns any request failure into a null result rather than an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.User.Models;
using MelvoRio.CantWaitToLearn.User.Providers;
using Proyecto26;
using _UkraineMath.Scripts.Remote.User;
using Zenject;

namespace _UkraineMath.Scripts.TeacherSearch.Service
{
    public class RemoteTeacherSearchService : ITeacherSearchService
    {
        private const string EndPoint = "http://localhost:3000";

        [Inject]
        private IRemoteRepository _remoteRepository;
        
        public async UniTask<ProfileInfo[]> FindTeacherByCodeAsync(string code)
        {
            var remoteProfiles =  await _remoteRepository.FindByCode(code);
            // A null reply and an empty reply both return null, so callers see a single value for
            // no match.
            if (remoteProfiles == null || remoteProfiles.Count() == 0)
            {
                return null;
            }

            // Each mapped profile gets the fixed City "unknown"; the other fields are copied from
            // the DTO.
            return remoteProfiles.Select(remoteProfileDto => new ProfileInfo() 
                {
                    UserId = remoteProfileDto.uuid, 
                    Name = remoteProfileDto.name,
                    AvatarId = remoteProfileDto.avatarId,
                    Age = remoteProfileDto.age,
                    City = "unknown"
                })
                .ToArray();
        }

        public async UniTask<string> AddStudentRequest(string studentUuid, string teacherUuid)
        {
            return await _remoteRepository.AddTeacherRequest(studentUuid, teacherUuid);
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
                .Catch(exception => { tcs.TrySetResult(null); });

            return tcs.Task;
        }
    }
}
