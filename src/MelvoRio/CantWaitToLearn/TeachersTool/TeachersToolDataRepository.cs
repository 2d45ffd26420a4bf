/*
 * Caches the teacher tool's backend data and keeps it in step with the REST API. FetchDataAsync
 * loads TeachersData for the current user's player GUID, removes duplicate profiles, and rebuilds
 * incomplete progress lists with per-student requests. The result goes into Data, and the other
 * methods read and change that cache. StartAutoFetching repeats the fetch in a loop until
 * StopAutoFetching or Dispose cancels it. Most post and delete methods update the local cache
 * while sending the matching request, and request helpers turn failures into default results after
 * logging. Data must be fetched before other members are used, because they dereference it
 * directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Proyecto26;
using UnityEngine;
using MelvoRio.CantWaitToLearn.BuildPipeline;
using MelvoRio.CantWaitToLearn.TeachersTool;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;
using MelvoRio.CantWaitToLearn.User.Providers;
using MelvoRio.CantWaitToLearn.User.Services;
// using MelvoRio.CantWaitToLearn.Workflow.Services;
using Zenject;

namespace MelvoRio.CantWaitToLearn.TeachersTool
{
    public class TeachersToolDataRepository : ITeachersToolDataRepository, IDisposable, IProgressData, IHomeworkData
    {
        [Inject] private readonly IUserService _userService;
        [Inject] private readonly IRemoteRepository _remoteRepository;
        [Inject] private readonly FeatureFlags featureFlags;
        
        /// <summary>
        /// Rebuilt from FeatureFlags on each access. Get helpers add a route to it, while
        /// DeleteAsync expects callers to pass the full URI.
        /// </summary>
        private string API => featureFlags.EndpointUrl + "api/teacher-tool/";
        private CancellationTokenSource _cancellationTokenSource;
        
        private TeachersData _data;
        public TeachersData Data
        {
            get
            {
                // Logs the missing data but still returns null, so callers that go on to use
                // Data.Classes or similar will throw.
                if (_data == null)
                {
                    Debug.LogError(new NullReferenceException("TeachersData is  null. Perhaps you didn't fetch the data?"));
                }

                return _data;
            }

            private set
            {
                if (value != null)
                {
                    LogMessage("Current TT _data after Update: " + JsonConvert.SerializeObject(value));
                    LogMessage("Current TT _data after Update: " + JsonConvert.SerializeObject(value.Classes));
                    LogMessage("Current TT _data after Update: " + JsonConvert.SerializeObject(value.ClassesAndUsers));
                }

                _data = value;
            }
        }

        public string TeacherId { get; private set; }

        #region Fetching Operations

        public async UniTask StartAutoFetching()
        {
            _cancellationTokenSource = new CancellationTokenSource();

            // Cancellation is checked only before each wait. A fetch that is already waiting still
            // runs once after cancellation.
            while (!_cancellationTokenSource.IsCancellationRequested)
            {
                // Each cycle waits 15 seconds before fetching, so the first automatic fetch comes
                // 15 seconds after starting.
                await UniTask.Delay(15000);
                await FetchDataAsync();
            }
        }

        public void StopAutoFetching()
        {
            _cancellationTokenSource?.Cancel();
        }

        public async UniTask<TeachersData> FetchDataAsync()
        {
            LogMessage("Fetching Data...");
            LogMessage(API);
            
            // Returns null without touching Data or TeacherId when there is no profile or GUID.
            if (_userService.Profile == null || !_userService.Profile.PlayerGuid.HasValue)
            {
                LogMessage("Player GUID is null. TeacherData is null.");
                return null;
            }

            TeacherId = _userService.Profile.PlayerGuid.Value.ToString();
            LogMessage("Teacher ID: " + TeacherId);

            // LoadDataFromBackend yields a new, empty TeachersData on request failure, so response
            // is never null here.
            var response = await LoadDataFromBackend<TeachersData>("TeacherData/" + TeacherId);
            
            LogMessage("Current TT Data from remote: " + JsonConvert.SerializeObject(response));

            if (response == new TeachersData())
            {
                LogWarning("Empty data");
                Data = response;
                return Data;
            }
            
            // Filter out duplicate profiles based on uuid
            response.Profiles = response.Profiles.GroupBy(p => p.uuid)
                .Select(g => g.First())
                .ToList();
            
            // fix the incomplete task responses
            var progresses = response.Progress;
            
            // we know it's a task response need to parse 
            if (progresses.Count > 0 && progresses[0].Lessons.Count == 0)
            {
                var fixedProgresses = new List<ProgressDataDTO>();
                foreach (var progress in progresses)
                {
                    // A student is skipped once any fetched entry with that StudentId is in the
                    // list. For entries for students A, A, B, the rebuild makes two requests, one
                    // for A and one for B.
                    if (fixedProgresses.Any(cau => cau.StudentId == progress.StudentId))
                    {
                        continue;
                    }
                    
                    var fetchedProgress = await GetArrayAsync<ProgressDTO>("Progress/studentProgress/" + progress.StudentId);
                    if (fetchedProgress == null)
                    {
                        // A failed request yields null, and that student's progress is left out of
                        // the rebuilt list.
                        continue;
                    }

                    foreach (var p in fetchedProgress)
                    {
                        // Only the inner Data of each ProgressDTO is kept.
                        fixedProgresses.Add(p.Data);
                    }
                }

                response.Progress = fixedProgresses;
            }
            
            
            LogMessage("Current TT Data from remote: " + JsonConvert.SerializeObject(response));
            
            Data = response;
            
            LogMessage("Current TT Data from FETCH: " + JsonConvert.SerializeObject(Data));
            
            return Data;
        }

        #endregion

        public void Dispose()
        {
            StopAutoFetching();
        }
        
        #region REST operations
        public UniTask<T> GetAsync<T>(string route)
        {
            var completionSource = new UniTaskCompletionSource<T>();
            RestClient.Get<T>(API + route)
                .Then(response => completionSource.TrySetResult(response))
                .Catch(error =>
                {
                    // On failure the task completes with default instead of faulting, so awaiting
                    // callers must check for null.
                    completionSource.TrySetResult(default);
                    LogError(error, route);
                });
            return completionSource.Task;
        }
        
        public UniTask<T> LoadDataFromBackend<T>(string route) where T : new()
        {
            var completionSource = new UniTaskCompletionSource<T>();
            RestClient.Get(API + route)
                .Then(response =>
                {
                    // The body is decoded as UTF-8 JSON with Newtonsoft rather than RestClient's
                    // own deserializer.
                    var data = JsonConvert.DeserializeObject<T>(System.Text.Encoding.UTF8.GetString(response.Data));
                    return completionSource.TrySetResult(data);
                })
                .Catch(error =>
                {
                    // On failure the task yields a freshly constructed T, which the new()
                    // constraint allows.
                    completionSource.TrySetResult(new T());
                    LogError(error, route);
                });

            return completionSource.Task;
        }


        public UniTask<IEnumerable<T>> GetArrayAsync<T>(string route)
        {
            var completionSource = new UniTaskCompletionSource<IEnumerable<T>>();
            RestClient.GetArray<T>(API + route)
                .Then(response => completionSource.TrySetResult(response))
                .Catch(error =>
                {
                    completionSource.TrySetResult(default);
                    LogError(error, route);
                });

            return completionSource.Task;
        }
        
        public UniTask DeleteAsync(string uri, Dictionary<string, string> requestParams)
        {
            LogMessage("Delete: " + uri);
            LogMessage(string.Join(", ", requestParams.Select(kvp => $"{kvp.Key}: {kvp.Value}")));
            var completionSource = new UniTaskCompletionSource();
            
            // The dictionary is sent as request parameters on the DELETE call.
            RequestHelper requestHelper = new RequestHelper
            {
                Uri = uri,
                Params = requestParams
            };
            
            RestClient.Delete(requestHelper)
                .Then(response => completionSource.TrySetResult())
                .Catch(error =>
                {
                    // Failure also completes the task, so callers that await it go on to change
                    // the cache as if the delete succeeded.
                    completionSource.TrySetResult();
                    var requestBodyAsString = string.Join(',', requestParams.Select(kvp => $"{kvp.Key}: {kvp.Value}"));
                    LogError(error, uri, requestBodyAsString);
                });
            
            return completionSource.Task;
        }


        #region Classes

        public void PostClass(ClassDTO classInfo)
        {
            // A class whose ClassId is already cached is neither posted nor added again.
            if (Data.Classes.Any(c => c.ClassId == classInfo.ClassId))
            {
                return;
            }

            RestClient.Post<ClassDTO>(API + "Classes", classInfo).Then(ci =>
            {
                LogMessage("Class created: " + ci.uuid);
            }).Catch(error =>
            {
                LogError(error);
            });

            // The class is added to the cache right away; the POST result does not affect the
            // cache.
            Data.Classes.Add(classInfo);
        }

        public void PostClassUsers(IEnumerable<ClassUser> classesAndUsers)
        {
            foreach (var item in classesAndUsers)
            {
                // Pairs already in the cache are skipped, and the AddRange below appends only
                // the pairs not yet cached.
                if (Data.ClassesAndUsers.Any(cau => cau.classUuid == item.classUuid && cau.userUuid == item.userUuid))
                {
                    continue;
                }
                
                Debug.LogWarning("Discrepancy between the class type and API expected value. Try to contact backend.");

                var classAndUserPost = new PostClassUserDTO
                {
                    uuid = item.uuid,
                    classId = item.classUuid,
                    studentId = item.userUuid
                };

                RestClient.Post(API + "ClassesAndUsers", classAndUserPost).Then(cau =>
                {
                    LogMessage("ClassUser created: " + item.uuid);
                }).Catch(error =>
                {
                    LogError(error);
                });
            }

            // ToList runs the filter before AddRange starts, so pairs repeated within the input
            // are not filtered against each other.
            Data.ClassesAndUsers.AddRange(classesAndUsers
                .Where(item => !Data.ClassesAndUsers.Any(cau => cau.classUuid == item.classUuid && cau.userUuid == item.userUuid))
                .ToList());
        }

        public async void DeleteClass(ClassDTO data)
        {
            await DeleteAsync(API + "Classes/",
                new Dictionary<string, string> { { "classId", data.ClassId } });
            // Remove matches by reference, so data must be the cached instance.
            Data.Classes.Remove(data);
        }

        public async void DeleteClassAndUsers(string classId)
        {
            // The delete request covers the whole class, so every entry for the class is removed
            // locally.
            var classAndUsers = Data.ClassesAndUsers.Find(cau => cau.classUuid == classId);

            if (classAndUsers != null)
            {
                await DeleteAsync(API + "ClassesAndUsers/",
                    new Dictionary<string, string> { { "classId", classAndUsers.classUuid } });
                // Removes every cached entry for the class, because the request deletes them all
                // on the server.
                Data.ClassesAndUsers.RemoveAll(cau => cau.classUuid == classId);
            }
        }

        public async void DeleteUserFromClass(string classId, string studentId)
        {
            var classAndUser = Data.ClassesAndUsers.Find(cau => cau.classUuid == classId && cau.userUuid == studentId);

            if (classAndUser != null)
            {
                // Both the class and the student are sent, so only that single membership is
                // deleted.
                await DeleteAsync(API + "ClassesAndUsers/",
                    new Dictionary<string, string>
                        { { "classId", classAndUser.classUuid }, { "studentId", classAndUser.userUuid } });
                Data.ClassesAndUsers.Remove(classAndUser);
            }
        }

        public async UniTask DeleteTeachersInvite(string teacherId, string studentId)
        {
            var invite = Data.TeacherInvites.Find(a => a.teacherUuid == teacherId && a.studentUuid == studentId);

            if (invite != null)
            {
                // The invite is deleted by its own uuid, found from the teacher and student ids.
                await DeleteAsync(API + "TeacherInvites/",
                    new Dictionary<string, string>
                        { { "uuid", invite.uuid } });
                Data.TeacherInvites.Remove(invite);
            }
        }

        #endregion


        #region Homework

        public void PostHomework(TaskDTO task)
        {
            // Adds to the cache only when the uuid is new, but the task is posted either way.
            var existingTask = Data.Homework.FirstOrDefault(t => t.uuid == task.uuid);
            if (existingTask == null)
            {
                Data.Homework.Add(task);
            }

            RestClient.Post(API + "Task", task).Then(r =>
            {
                LogMessage("Task posted: " + task.uuid);
            }).Catch(e =>
            {
                LogError(e);
            });
        }

        public void PutTask(TaskDTO taskInfo)
        {
            var index = Data.Homework.FindIndex(t => t.uuid == taskInfo.uuid);
            // Tasks not yet cached are ignored. For a cached task, the PUT is sent and the cached
            // entry is replaced without waiting for the response.
            if (index > -1)
            {
                RestClient.Put(API + "Task/" + taskInfo.uuid, taskInfo);
                Data.Homework[index] = taskInfo;
            }
        }

        public async void DeleteHomework(TaskDTO taskInfo)
        {
            // The task is matched by classId and taskId, and the cached entry's uuid is sent to
            // the server.
            var task = Data.Homework.Find(t => t.classId == taskInfo.classId && t.taskId == taskInfo.taskId);
            if (task != null)
            {
                await DeleteAsync(API + "Task/",
                    // we may pass task.taskId instead
                    new Dictionary<string, string> { { "uuid", task.uuid } });
                Data.Homework.Remove(task);
            }
        }
        
        #endregion
        
        #region Progress

        public void PostProgress(ProgressDTO progress)
        {
            // Sends only the inner Data. The local Progress cache is not updated.
            RestClient.Post<ProgressDTO>(API + "Progress", progress.Data).Catch(error =>
            {
                LogError(error, "Progress");
            });
        }

        #endregion
        
        #region Helper methods

        public TaskDTO GetAvailableHomework(string userId, string programmeId)
        {
            // Returns the first cached task, in list order, that HomeworkUtils does not report as
            // early or expired. The task must belong to a class the user is in and match the
            // programme; null is returned when none does.
            return Data.Homework
                .Where(t => !HomeworkUtils.IsEarlyOrExpired(t))
                .Where(t => Data.ClassesAndUsers.Any(cau => cau.userUuid == userId && cau.classUuid == t.classId))
                .Where(t => t.programmeId == programmeId)
                .FirstOrDefault();
        }

        #region Returning

        public IEnumerable<ProgressDataDTO> GetProgrammeProgress(string programmeId)
        {
            // Data.Progress is read when this method is called, but the filter runs lazily on
            // enumeration, so changes to that list before enumeration show up in the result.
            return Data.Progress.Where(p => p.ProgrammeId == programmeId);
        }

        public IEnumerable<ProgressDataDTO> GetProgressForMath()
        {
            return GetProgrammeProgress("ua-uk-math");
        }

        public IEnumerable<ProgressDataDTO> GetProgressForReading()
        {
            return GetProgrammeProgress("ua-uk-reading");
        }

        #endregion
        #endregion
        #endregion


        #region Debug

        private void LogMessage(string message)
        {
        }
        
        private void LogWarning(string message)
        {
            Debug.LogWarning($"[TT] {message}");
        }

        /// <summary>
        /// Callers that pass a route or URI as the second argument fill the callerName slot, so the
        /// route appears where a method name would.
        /// </summary>
        private void LogError(Exception e, [CallerMemberName] string callerName = "", string details = null)
        {
            Debug.LogError($"[TT] {callerName}: {e.Message}. Details: [{details}]");
        }

        #endregion
    }
}
