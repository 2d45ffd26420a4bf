/*
 * Fetches the current student's teacher-tool data from the REST API into one cached snapshot,
 * answers homework, unlocked-lesson and progress queries from it, and posts progress and rate
 * records. FetchDataAsync must finish before any query runs, because every query reads Data, which
 * is null until a fetch succeeds. GetAsync and GetArrayAsync adapt RestClient promises to UniTask
 * and turn failures into default or empty results. An awaited request therefore never faults, and
 * a failed call looks like missing data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Proyecto26;
using RSG;
using UnityEngine;
using MelvoRio.CantWaitToLearn.BuildPipeline;
using MelvoRio.CantWaitToLearn.Network;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;
using MelvoRio.CantWaitToLearn.User.Services;
using Zenject;

namespace MelvoRio.CantWaitToLearn.TeachersTool
{
    public class TeacherToolStudentDataRepository : ITeacherToolStudentDataRepository, IProgressData, IHomeworkData
    {
        [Inject] private readonly IUserService _userService;
        [Inject] private readonly FeatureFlags featureFlags;
        [Inject] private readonly IOnlineStatusChecker _onlineStatusChecker;

        private StudentDataTT _data;
        public StudentDataTT Data
        {
            // Reading before a fetch only logs an error and returns null; it does not throw.
            get
            {
                if (_data == null)
                {
                    Debug.LogError(new NullReferenceException("TeachersDataStudent is  null. Perhaps you didn't fetch the data?"));
                }
                
                return _data;
            }
            private set
            {
                LogMessage("Current TeachersDataStudent _data after Update: " + JsonConvert.SerializeObject(value));
                _data = value;
            }
        }
        /// <summary>
        /// Set from the profile's PlayerGuid during a fetch and left unchanged when the fetch
        /// returns early.
        /// </summary>
        public string StudentId { get; private set; }
        
        /// <summary>
        /// EndpointUrl is joined without a separator, so it must end with a slash.
        /// </summary>
        private string API => featureFlags.EndpointUrl + "api/teacher-tool/";

        public async UniTask<StudentDataTT> FetchDataAsync()
        {
            LogMessage("Fetching Data...");
            LogMessage(API);
            
            // Both early returns give null and leave the previous Data in place.
            if (_userService.Profile == null || _userService.Profile.PlayerGuid == null)
            {
                LogMessage("Player GUID is null. StudentData is null.");
                return null;
            }
            
            if (!_onlineStatusChecker.IsInternetReachable.Value)
            {
                LogMessage("Connection is not reachable. StudentDate is null");
                return null;
            }
            
            StudentId = _userService.Profile.PlayerGuid.Value.ToString();
            
            LogMessage("Student ID: " + StudentId);

            var classesAndUser = (await GetArrayAsync<ClassUser>($"ClassesAndUsers/byUserId/{StudentId}")).ToList();
            var classAndUsers = new List<ClassUser>();
            // Each of the student's classes is queried again for its full roster, so the list also
            // holds classmates' rows. The requests are awaited one at a time.
            foreach (var cau in classesAndUser)
            {
                var classesAndUserList = await GetArrayAsync<ClassUser>($"ClassesAndUsers/byClassId/{cau.classUuid}");
                classAndUsers.AddRange(classesAndUserList);
            }
            // Rows without a class id are dropped before deduplication.
            classAndUsers.RemoveAll(cau => string.IsNullOrEmpty(cau.classUuid));
            // Equality ignores uuid and compares only classUuid and userUuid, so a roster fetched
            // twice for the same class collapses to one row per class-user pair.
            classAndUsers = classAndUsers.ToHashSet().ToList();
            
            var classes = new List<ClassDTO>();
            var tasks = new List<TaskDTO>();

            foreach (var classAndUser in classAndUsers)
            {
                // Tasks are requested only for a class that has none in the list yet; further rows
                // of the same class skip the request once that class has any task.
                if (!tasks.Any(t => t.classId == classAndUser.classUuid))
                {
                    var taskListResponse = await GetArrayAsync<TaskDTO>($"Task/byClassId/{classAndUser.classUuid}");
                    tasks.AddRange(taskListResponse);
                }
            }
            
            foreach (var classAndUser in classAndUsers)
            {
                // This sends one request per roster row, so a class with 20 members is fetched 20
                // times; the ToHashSet below merges the copies by ClassId.
                var classResponse = await GetAsync<ClassDTO>($"Classes/byClassId/{classAndUser.classUuid}");
                if (classResponse != null)
                {
                    classes.Add(classResponse);
                }
            }
            // A failed request adds nothing, and ClassDTO.GetHashCode throws on a null
            // ClassId, so a class returned without an id can break the whole fetch.
            classes = classes.ToHashSet().ToList();
            
            var progresses = new List<ProgressDTO>();
            // Progress is requested for the student only, not for the classmates in the rosters.
            var progressListResponse = await GetArrayAsync<ProgressDTO>($"Progress/studentProgress/{StudentId}");
            progresses.AddRange(progressListResponse);
            
            Data = new StudentDataTT
            {
                ClassesAndUsers = classAndUsers,
                Classes = classes,
                Tasks = tasks,
                Progress = progresses
            };
            
            LogMessage("Current TTS Data from FETCH: " + JsonConvert.SerializeObject(Data));
            return Data;
        }

        /// <summary>
        /// Wraps a RestClient promise. Success completes with the response, while failure completes
        /// with default(T), which is null for reference types, after logging the full URL.
        /// TrySetResult ignores any second completion.
        /// </summary>
        public UniTask<T> GetAsync<T>(string route)
        {
            var result = new UniTaskCompletionSource<T>();

            RestClient.Get<T>(API + route)
                .Then(response =>
                {
                    return result.TrySetResult(response);
                })
                .Catch(error =>
                {
                    result.TrySetResult(default);
                    LogError(error, API + route);
                });

            return result.Task;
        }
        
        /// <summary>
        /// Follows the same pattern as GetAsync, but a failure yields an empty sequence, so callers
        /// cannot tell a failed request from an empty result.
        /// </summary>
        public UniTask<IEnumerable<T>> GetArrayAsync<T>(string route)
        {
            var result = new UniTaskCompletionSource<IEnumerable<T>>();

            RestClient.GetArray<T>(API + route)
                .Then(response =>
                {
                    return result.TrySetResult(response);
                })
                .Catch(error =>
                {
                    result.TrySetResult(Enumerable.Empty<T>());
                    LogError(error, API + route);
                });

            return result.Task;
        }

        /// <summary>
        /// Completes with the response, or with null on failure; the error log names only the
        /// route, not the full URL.
        /// </summary>
        private UniTask PostAsync(string route, object data)
        {
            var result = new UniTaskCompletionSource<object>();
            
            RestClient.Post(API + route, data).Then(response => result.TrySetResult(response))
                .Catch(error =>
                {
                    result.TrySetResult(null);
                    LogError(error, route);
                });
            
            return result.Task;
        }

        /// <summary>
        /// Fire-and-forget: it posts the parsed ProgressDataDTO from progress.Data rather than the
        /// wrapper, expects a ProgressDTO in reply, and only logs errors.
        /// </summary>
        public void PostProgress(ProgressDTO progress)
        {
            RestClient.Post<ProgressDTO>(API + "Progress", progress.Data)
                .Catch(error => 
                {
                    LogError(error, "Progress");
                });
        }

        /// <summary>
        /// Needs a loaded profile with a PlayerGuid, since .Value on a null Guid throws
        /// InvalidOperationException. Each call gets a new random uuid, and the student id comes
        /// from the profile rather than from StudentId.
        /// </summary>
        public UniTask PostMetric(string metric, string lesson, string exercise, string value)
        {
            var newMetric = new UserRateDTO()
            {
                uuid = Guid.NewGuid().ToString(),
                exerciseId = exercise,
                lessonId = lesson,
                param = metric,
                value = value,
                studentId = _userService.Profile.PlayerGuid.Value.ToString(),
            };
            return PostAsync("UserRates", newMetric);
        }

        public UniTask PostMetric(string metric, string duration)
        {
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Considers only the first class membership of userId and that class's first task for
        /// programmeId. Returns false when no such task exists, when HomeworkUtils reports it early
        /// or expired, or when the task's lesson already has as many exercise-progress entries as
        /// lessonTotalExercisesCount. For example, 5 entries for a 5-exercise lesson give false,
        /// and 4 give true.
        /// </summary>
        public bool HasAvailableTask(string userId, string programmeId, int lessonTotalExercisesCount)
        {
            var classInfo = Data.ClassesAndUsers.Find(cau => cau.userUuid == userId);
            if (classInfo == null)
            {
                return false;
            }

            var task = Data.Tasks.FirstOrDefault(t => t.classId == classInfo.classUuid && t.programmeId == programmeId);
            if (task == null)
            {
                return false;
            }
            
            if (HomeworkUtils.IsEarlyOrExpired(task))
            {
                return false;
            }

            var progressData = Data.Progress.FirstOrDefault(p => p.Data.StudentId == userId && p.Data.ProgrammeId == programmeId);
            var progress = progressData?.Data.Lessons.FirstOrDefault(l => l.LessonId == task.lessonId);
            if (progress != null && progress.Exercises.Count == lessonTotalExercisesCount)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Teachers get null. Otherwise this returns the first task, in fetch order, that is sent,
        /// not early or expired, belongs to a class with userId as a member, and matches
        /// programmeId; it returns null if none does.
        /// </summary>
        public TaskDTO GetAvailableHomework(string userId, string programmeId)
        {
            if (_userService.Profile.IsTeacher)
            {
                return null;
            }
            return Data.Tasks.Where(t => t.isSent)
                .Where(t => !HomeworkUtils.IsEarlyOrExpired(t))
                .Where(t => Data.ClassesAndUsers.Any(cau => cau.userUuid == userId && cau.classUuid == t.classId))
                .FirstOrDefault(t => t.programmeId == programmeId);
        }

        /// <summary>
        /// Teachers get null. Otherwise this returns each distinct lesson id listed for programmeId
        /// across all fetched classes, or an empty list when none match.
        /// </summary>
        public List<string> GetLastUnlockedLesson(string programmeId)
        {
            if (_userService.Profile.IsTeacher)
            {
                return null;
            }
            return Data.Classes.SelectMany(c => c.StartFromLessons)
                .Where(c => c.ProgrammeId == programmeId)
                .Select(s => s.LessonId)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Filters on the ProgrammeId inside the parsed data, not on the wrapper's programmeId
        /// field, and the query runs lazily when enumerated.
        /// </summary>
        public IEnumerable<ProgressDataDTO> GetProgrammeProgress(string programmeId)
        {
            return Data.Progress.Select(p => p.Data).Where(p => p.ProgrammeId == programmeId);
        }

        public IEnumerable<ProgressDataDTO> GetProgressForMath()
        {
            return GetProgrammeProgress("ua-uk-math");
        }

        public IEnumerable<ProgressDataDTO> GetProgressForReading()
        {
            return GetProgrammeProgress("ua-uk-reading");
        }

        private void LogMessage(string message)
        {
        }
        
        /// <summary>
        /// callerName defaults to the calling method's name, but the request helpers pass a URL or
        /// route in its place; only the exception message is logged.
        /// </summary>
        private void LogError(Exception e, [CallerMemberName]string callerName = "")
        {
            Debug.LogError($"[TTS] {callerName}: {e.Message}");
        }
    }
}
