/*
 * Serves user profiles for a signed-in Google Classroom user, taking the current profile from
 * GoogleDataService instead of PlayerPrefs. The in-memory dictionary holds that user's profile
 * plus any added through SaveUserProfile with a Guid. Progress calls go through the
 * ProgressProvider's object for the current programme. Initialize and Reset load the profiles
 * before the progress provider. A profile is written to the service only when it belongs to the
 * logged-in user or when no one is logged in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Sirenix.OdinInspector;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Authentication;
using MelvoRio.CantWaitToLearn.Authentication.Models;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.User.Models;
using MelvoRio.CantWaitToLearn.Utils;
using Zenject;

namespace MelvoRio.CantWaitToLearn.User.Providers
{
    public class ClassroomUserDataRepository : IUserProfileRepository
    {
        protected UserProfileData profileData;
        /// <summary>
        /// Null until GetAllProfiles builds it; Reset nulls it so the next call rebuilds it.
        /// </summary>
        protected Dictionary<Guid, UserProfileData> profileDataDictionary;

        [Inject] private ProgressProvider progressProvider;
        [Inject] private GoogleDataService googleDataService;

        public async UniTask Initialize()
        {
            await GetAllProfiles();
            await progressProvider.Initialize();
        }

        public async UniTask Reset()
        {
            profileDataDictionary = null;
            profileData = null;

            await GetAllProfiles();
            await progressProvider.Reset();
        }

        public async UniTask<UserProfileData> GetUserProfile()
        {
            if (profileData != null)
            {
                return profileData;
            }

            // The service result is not cached in profileData, so each call asks the service
            // again.
            return await googleDataService.GetCurrentUserDataProfile();
        }
        
        public UserProfileData GetUserProfileByPlayerGuid(Guid playerGuid)
        {
            if (profileDataDictionary.ContainsKey(playerGuid))
            {
                return profileDataDictionary[playerGuid];
            }

            return null;
        }

        public async UniTask<UserProgressData> GetUserProgressByPlayerGuid(Guid playerGuid)
        {
            var progress = await progressProvider.GetProgressForCurrentProgramme();

            return await progress.GetProgressForUser(playerGuid);
        }
        
        public async Task<Dictionary<Guid, UserProfileData>> GetAllProfiles()
        {
            if (profileDataDictionary != null) return profileDataDictionary;

            // The user's own profile is fetched before the dictionary is built.
            var myProfile = await GetUserProfile();
            
            // A new dictionary is created only when the service reports Initialized.
            if (googleDataService.Initialized)
            {
                profileDataDictionary = new Dictionary<Guid, UserProfileData>();
            }
            
            if (myProfile != null)
            {
                // The own profile is stored under its PlayerGuid, replacing any entry with the
                // same key.
                Guid profileGuid = myProfile.PlayerGuid.Value;
                if (profileDataDictionary.ContainsKey(profileGuid))
                {
                    profileDataDictionary[profileGuid] = myProfile;
                } 
                else
                {
                    profileDataDictionary.Add(myProfile.PlayerGuid.Value, myProfile);
                }
            }

            return profileDataDictionary;
        }

        public async UniTask<Dictionary<Guid, UserProgressData>> GetAllProgressForCurrentProgramme() {
            var progress = await progressProvider.GetProgressForCurrentProgramme();
            return await progress.GetProgressForAllUsers();
        }

        public async UniTask UpdateUserGrade(Guid userId, int grade)
        {
            var progress = await progressProvider.GetProgressForCurrentProgramme();
            await progress.SetUserGrade(userId, grade);
        }

        public UniTask SyncProfiles()
        {
            // Nothing to sync here; completes at once.
            return UniTask.CompletedTask;
        }

        public async UniTaskVoid SaveUserProgress(Guid userGuid, UserProgressData userProgressData)
        {
            // Save on the progress object uploads only entries flagged for remote save.
            var programmeProgress = await progressProvider.GetProgressForCurrentProgramme();
            await programmeProgress.SetProgressForUser(userGuid, userProgressData);
            await programmeProgress.Save();
        }


        /// <summary>
        /// This overload stores nothing; profile writes go through the overload that takes a user
        /// Guid.
        /// </summary>
        public async UniTask SaveUserProfile(UserProfileData data)
        {
            await UniTask.CompletedTask;
        }
        
        public async UniTaskVoid SaveUserProfile(Guid userId, UserProfileData userProfileData)
        {
            // A null profile is ignored, leaving the cache unchanged.
            if (userProfileData == null)
                return;
            
            // The cache is keyed by the userId argument, while the check below uses the profile's
            // own PlayerGuid.
            if (profileDataDictionary.ContainsKey(userId))
            {
                profileDataDictionary[userId] = userProfileData;
            }
            else
            {
                profileDataDictionary.Add(userId, userProfileData);
            }


            // The service is written only when no user is logged in or the profile belongs to the
            // logged-in user.
            if (!googleDataService.CurrentlyLoggedInUserGuid.HasValue ||
                googleDataService.CurrentlyLoggedInUserGuid.Value == userProfileData.PlayerGuid.Value)
            {
                await googleDataService.SaveCurrentUserDataProfile(userProfileData);
            }
            
        }

        public async UniTask<bool> RemoveUserAccount(Guid userGuid)
        {
            // The cached entry goes first, the service profile is deleted only for the current
            // user, then progress is removed; the result is true in every case that finishes.
            if (profileDataDictionary.ContainsKey(userGuid))
            {
                profileDataDictionary.Remove(userGuid);
            }

            // The current profile comes from GetUserProfile, which falls back to the service when
            // profileData is not set.
            if ((await GetUserProfile())?.PlayerGuid.Value == userGuid)
            {
                //Remove current user data profile
                await googleDataService.DeleteUserDataProfile();
            }
            
            await progressProvider.RemoveAllProgressForUser(userGuid);

            return true;
        }

        public async UniTask<bool> AccountNameIsAvailable(string accountName)
        {
            return !(await GetAllProfiles()).Values.Select(p =>
                p.PlayerName.Value).ToList().Contains(accountName);
        }
        
        /// <summary>
        /// Picks between the remote data and the PlayerPrefs copy by Version, with ties going to
        /// the cache: cache 5 and remote 7 gives remote, while 7 and 7 gives cache.
        /// </summary>
        protected T LoadLatestData<T>(T remoteData, PlayerPrefStrings cacheKey) where T : UserData
        {
            var cacheDataString =
                PlayerPrefsUtils.GetString(cacheKey);

            T cacheData = default(T);

            try
            {
                // A corrupt cached entry is logged and treated as having no cache, so the remote
                // data wins.
                cacheData = string.IsNullOrEmpty(cacheDataString) ? default(T) : JsonConvert.DeserializeObject<T>(cacheDataString);
            }
            catch (Exception ex)
            {
                Debug.LogError($"[{GetType().Name}] Could not deserialize {typeof(T).Name} from entry '{cacheKey}' in PlayerPrefs. Error: {ex.Message}");
                Debug.LogException(ex);
            }

            if (remoteData != null && cacheData != null)
            {
                //use version number to determine which data to use
                if (cacheData.Version < remoteData.Version)
                    return remoteData;
                
                return cacheData;
            }
            else
            {
                // When only one side exists that side is returned, and when neither exists the
                // result is null.
                return remoteData ?? cacheData;
            }
        }
        
        
        //Deze staat nog in deze class omdat we nog niet weten of we deze method active gaan houden als we straks alleen versus of public challenge gaan spelen.
        protected async UniTask<T> LoadCachedData<T>(PlayerPrefStrings key)
        {
            // The enum value's name, via ToString, is the actual PlayerPrefs key.
            return await LoadCachedData<T>(key.ToString());
        }
        
        protected async UniTask<T> LoadCachedData<T>(string key)
        {
            // No asynchronous work happens; the read below runs synchronously.
            await UniTask.CompletedTask;

            var cacheDataString =
                PlayerPrefsUtils.GetString(key);

            // A missing or empty entry gives default(T), which is null for reference types.
            return string.IsNullOrEmpty(cacheDataString) ? default(T) : JsonConvert.DeserializeObject<T>(cacheDataString);
        }

    }
}
