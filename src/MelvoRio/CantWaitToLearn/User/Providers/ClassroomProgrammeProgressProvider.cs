/*
 * Holds the progress of users for one programme in memory, keyed by user Guid, and loads and saves
 * it through GoogleDataService for the current class. Load fills the dictionary with only the
 * logged-in user's progress, so Load must run before any other member, because the dictionary
 * stays null until then. Save uploads only when the logged-in user's entry is flagged for remote
 * save. After that upload it sends a compressed copy to Azure blob storage, named after a
 * Classroom student submission. SetUserGrade is the one member here that sets that flag; it then
 * saves and dispatches a UserGradeChangedEvent.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Sirenix.OdinInspector;
using MelvoRio.CantWaitToLearn.User.Utils;
using MelvoRio.CantWaitToLearn.User.Models;
using MelvoRio.CantWaitToLearn.Programme.Model;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.Authentication;
using Google.Apis.Classroom.v1.Data;
using Newtonsoft.Json;
using Syvovo.Events;
using MelvoRio.CantWaitToLearn.Authentication.Models;
using MelvoRio.CantWaitToLearn.Classroom;
using MelvoRio.CantWaitToLearn.Classroom.Models;
using MelvoRio.CantWaitToLearn.Storage;
using MelvoRio.CantWaitToLearn.User.Controllers;
using MelvoRio.CantWaitToLearn.User.Events;
using MelvoRio.CantWaitToLearn.Grades;
using Zenject;

namespace MelvoRio.CantWaitToLearn.User.Providers
{
    public class ClassroomProgrammeProgressProvider : IProgrammeProgressProvider
    {
        [Inject] private readonly IEventDispatcher eventDispatcher;
        [Inject] private GoogleDataService googleDataService;
        [Inject] private CompressedUserProgressTranslator progressTranslator;
        [Inject] private ClassDataProvider classDataProvider;
        [Inject] private AzureContainerStorageService azureContainerStorageService;

        /// <summary>
        /// Fixed at construction; PersistencePlayerPrefsKey is derived from it.
        /// </summary>
        public Programme.Model.Programme Programme { get; private set; }
        public string PersistencePlayerPrefsKey => UserDataPlayerPrefUtils.GetPlayerProgressPlayerPrefKeyForProgramme(Programme);

        /// <summary>
        /// Null until Load runs; almost every member indexes it directly.
        /// </summary>
        private Dictionary<Guid, UserProgressData> progressDataByUserGuid;
        private long prevProgress;

        public ClassroomProgrammeProgressProvider(Programme.Model.Programme programme)
        {
            Programme = programme;
        }

        public async UniTask Load()
        {
            // A fresh dictionary replaces any earlier one, so entries held before a reload are
            // dropped.
            progressDataByUserGuid = new Dictionary<Guid, UserProgressData>();

            // An empty class id is passed when no class is selected.
            var classId = "";
            if (classDataProvider.CurrentClass != null)
            {
                classId = classDataProvider.CurrentClass.Id;
            }
			
            var data = await googleDataService.GetUserProgressData(Programme.Id, classId);
            // With no logged-in user or no data returned the dictionary stays empty, and later
            // GetProgressForUser calls create blank progress instead.
            if (googleDataService.CurrentlyLoggedInUserGuid != null && data != null)
            {
                progressDataByUserGuid.Add(googleDataService.CurrentlyLoggedInUserGuid.Value, data);
            }
            
        }
        
        public async UniTask Save()
        {
            if (Programme == null)
            {
                Debug.LogError($"[{GetType().Name}] Cannot save progress as there is no programme loaded currently.");
                return;
            }

            if (googleDataService.CurrentlyLoggedInUserGuid != null)
            {
                var currentPlayerGuid = (Guid)googleDataService.CurrentlyLoggedInUserGuid;
                // When the logged-in user has no entry there is nothing to save and the upload is
                // skipped.
                if (progressDataByUserGuid != null && currentPlayerGuid != Guid.Empty && progressDataByUserGuid.ContainsKey(currentPlayerGuid) && progressDataByUserGuid[currentPlayerGuid] != null && progressDataByUserGuid[currentPlayerGuid].FlaggedForRemoteSave)
                {
                    // The flag is cleared before any await, so a Save started during these uploads
                    // skips this entry, and a failed upload leaves the flag cleared.
                    progressDataByUserGuid[currentPlayerGuid].FlaggedForRemoteSave = false;
                    
                    var classId = "";
                        
                    if (classDataProvider.CurrentClass != null)
                    {
                        classId = classDataProvider.CurrentClass.Id;
                    }
                        
                    // Stored per programme id and class id, with "" when no class is selected.
                    await googleDataService.SaveUserProgressData(progressDataByUserGuid[currentPlayerGuid], Programme.Id, classId);
                    
                    // The compressed form is what goes to blob storage below.
                    var progress = progressTranslator.GetCompressedUserProgress(currentPlayerGuid,
                        progressDataByUserGuid[currentPlayerGuid], Programme.Id);
                    var json = JsonConvert.SerializeObject(progress);
                    
                    
                        if (classDataProvider.CurrentClass != null)
                        {
                            
                            // Course work is found by a fixed title and question type inside the
                            // current class; its student submission supplies the ids for the blob
                            // name.
                            var courseWork = await googleDataService.GetCourseWork(classDataProvider.CurrentClass.Id, "DO NOT DELETE - ALVERIX Course Work", "SHORT_ANSWER_QUESTION");
						
                            //Get StudentSubmission for current course and for current course work
                            var studentSubmission = await googleDataService.GetStudentSubmission(classDataProvider.CurrentClass.Id, courseWork, "SHORT_ANSWER_QUESTION");
                            // For course 12, course work 34 and submission 56 the name is
                            // "12_34_56_progress.json", uploaded under the programme id.
                            var fileName = $"{studentSubmission.CourseId}_{studentSubmission.CourseWorkId}_{studentSubmission.Id}_progress.json"; 
                            await azureContainerStorageService.UploadObjectToAzureBlobStorage(progress, Programme.Id, fileName);
                        }
                        
                        // Records the Version of the entry that was just saved.
                        prevProgress = progressDataByUserGuid[currentPlayerGuid].Version;
                   
                }
            }
        }
        
        /// <summary>
        /// Creates progress only when none exists, so existing progress is never replaced.
        /// </summary>
        public async UniTask EnsureProgressForUser(Guid userGuid)
        {
            if (await HasProgressForUser(userGuid))
            {
                return;
            }
            
            await CreateProgressForUser(userGuid);
        }

        public UniTask CreateProgressForUser(Guid userGuid)
        {
            if (progressDataByUserGuid.ContainsKey(userGuid))
            {
                // A duplicate call logs an error and leaves the existing progress as it is.
                Debug.LogError($"[{GetType().Name}] Progress data for user with guid '{userGuid}' in programme with id '{Programme}' already exists. Will not overwrite progress.");
                return UniTask.CompletedTask;
            }
            
            // New users start with a default UserProgressData.
            progressDataByUserGuid[userGuid] = new UserProgressData();
            
            return UniTask.CompletedTask;
        }

        public UniTask<bool> HasProgressForUser(Guid userGuid)
        {
            // The check is synchronous; it is only wrapped as a UniTask to match the interface.
            return UniTask.FromResult(progressDataByUserGuid.ContainsKey(userGuid));
        }

        public UniTask RemoveProgressForUser(Guid userGuid)
        {
            if (!progressDataByUserGuid.ContainsKey(userGuid))
            {
                return UniTask.CompletedTask;
            }
            
            progressDataByUserGuid.Remove(userGuid);
            
            return UniTask.CompletedTask;
        }

        public async UniTask<UserProgressData> GetProgressForUser(Guid userGuid)
        {
            // A user with no entry gets blank progress first, so the indexer below cannot miss.
            await EnsureProgressForUser(userGuid);
            return progressDataByUserGuid[userGuid];
        }
        
        [Obsolete("Obsolete in favor of its async variant 'GetProgressForUser'.")]
        public UserProgressData GetProgressForUserSync(Guid userGuid)
        {
            // Unlike GetProgressForUser, nothing is created here; a missing user yields null.
            if (!progressDataByUserGuid.ContainsKey(userGuid))
            {
                Debug.LogError($"[{GetType().Name}] No progress data for user with guid '{userGuid}' in programme with id '{Programme}' was found. Cannot set the grade of this user.");
                return null;
            }
            
            return progressDataByUserGuid[userGuid];
        }
        
        public UniTask SetProgressForUser(Guid userGuid, UserProgressData userProgressData)
        {
            if (Programme == null)
            {
                Debug.LogError($"[{GetType().Name}] Cannot set progress of user with guid '{userGuid}' as there is no programme loaded currently.");
                return UniTask.CompletedTask;
            }
            
            // Overwrites any entry without setting FlaggedForRemoteSave, so Save uploads it only
            // if the supplied data already carries that flag.
            progressDataByUserGuid[userGuid] = userProgressData;

            return UniTask.CompletedTask;
        }

        public UniTask<Dictionary<Guid, UserProgressData>> GetProgressForAllUsers()
        {
            if (Programme == null)
            {
                Debug.LogError($"[{GetType().Name}] Cannot get progress of all users as there is no programme loaded currently.");
                return UniTask.FromResult(new Dictionary<Guid, UserProgressData>());
            }
            
            // Returns the live dictionary, not a copy.
            return UniTask.FromResult(progressDataByUserGuid);
        }

        public async UniTask<IEnumerable<string>> GetActiveGradeIds()
        {
            //? Use progress data to determine which grades have players in them
            var progressDataDictionary = await GetProgressForAllUsers();
            // Each user's grade number maps to a grade id and Distinct removes repeats, so grades
            // 3, 3 and 4 give two ids.
            var collection = progressDataDictionary?.Values;
            return collection?.Select(userProgress => Grade.IdFromNumber(userProgress.PlayerGrade.Value))
                .Distinct();
        }

        public async UniTask SetUserGrade(Guid userGuid, int grade)
        {
            // Unknown users are only logged; no save and no event follow.
            if (!progressDataByUserGuid.ContainsKey(userGuid))
            {
                Debug.LogError($"[{GetType().Name}] No progress data for user with guid '{userGuid}' in programme with id '{Programme.Id}' was found. Cannot set the grade {grade} for this user.");
                return;
            }

            // The flag must be set before Save, or Save would skip the upload; the current
            // building is cleared along with the grade change.
            progressDataByUserGuid[userGuid].FlaggedForRemoteSave = true;
            progressDataByUserGuid[userGuid].PlayerGrade.Value = grade;
            progressDataByUserGuid[userGuid].PlayerCurrentBuilding.Value = null;
            await Save();

            // The event is sent only after Save has finished.
            eventDispatcher.DispatchEvent(new UserGradeChangedEvent {
                PlayerGuid = userGuid,
                Programme = Programme,
                GradeNumber = grade });
        }

        public async UniTask<GradeProgress> GetCurrentUserGradeProgress(Guid userGuid)
        {
            // Creates blank progress for an unknown user, whose grade then decides the lookup.
            var userProgress = await GetProgressForUser(userGuid);
            
            var gradesDictionary = userProgress.Grades;
            var gradeId = Grade.IdFromNumber(userProgress.PlayerGrade.Value);
            
            // Null when the user has no progress recorded for their current grade.
            if (!gradesDictionary.ContainsKey(gradeId))
            {
                return null;
            }
            
            return gradesDictionary[gradeId];
        }

        //Beware, not a reference, but a copy of the data.
        public async UniTask<string> GetCurrentUserGradeId(Guid userGuid)
        {
            return Grade.IdFromNumber(await GetCurrentUserGradeIndex(userGuid));
        }
        
        //Beware, not a reference, but a copy of the data.
        public async UniTask<int> GetCurrentUserGradeIndex(Guid userGuid)
        {
            // Creates blank progress for an unknown user before reading the grade.
            return (await GetProgressForUser(userGuid)).PlayerGrade.Value;
        }
        
        /// <summary>
        /// Calculates the percentage between 0 to 1 of completed exercises from the current grade.
        /// </summary>
        public async UniTask<float> GetGradeProgress(Guid userGuid)
        {
            var completedExercises = 0f; 
            var maxExercises = 0f;

            var userProgress = await GetCurrentUserGradeProgress(userGuid);
            
            if (userProgress == null)
            {
                return 0f;
            }
            
            // Counts every game in every lesson of every building of the current grade; for
            // example, 3 completed out of 4 games gives 0.75.
            foreach (var buildingId in userProgress.Buildings.Keys)
            {
                var buildingProgress = userProgress.Buildings[buildingId];
                
                foreach (var lessonId in buildingProgress.Lessons.Keys)
                {
                    var lessonProgress = buildingProgress.Lessons[lessonId];
                    
                    foreach (var gameId in lessonProgress.Games.Keys)
                    {
                        maxExercises++;
                        if (lessonProgress.Games[gameId].IsCompleted)
                        {
                            completedExercises++;
                        }
                    }
                }
            }

            // A grade without any games returns 0 instead of dividing by zero.
            if (maxExercises == 0f)
            {
                return 0f;
            }

            return completedExercises / maxExercises;

        }

    }
    
}
