/*
 * Keeps user profiles as one JSON dictionary, keyed by player Guid, in PlayerPrefs and mirrors
 * each write to the injected remote repository. User progress is handed to the ProgressProvider,
 * which supplies the progress object for the current programme. Initialize and Reset load the
 * profiles first and then set up or reset the progress provider. The profile dictionary is loaded
 * lazily and cached, and Reset clears that cache so the next read goes back to PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Sirenix.OdinInspector;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Authentication.Models;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.User.Models;
using MelvoRio.CantWaitToLearn.Utils;
using Zenject;

namespace MelvoRio.CantWaitToLearn.User.Providers
{
    public class AlverixUserDataRepository : IUserProfileRepository
    {
        /// <summary>
        /// Cached single profile returned by GetUserProfile; null means it has not been read yet,
        /// and Reset puts it back to null.
        /// </summary>
        protected UserProfileData profileData;
        /// <summary>
        /// Cache of every known profile keyed by player Guid; null until GetAllProfiles loads it,
        /// and SaveUserProfile and RemoveUserAccount write it back to PlayerPrefs as a whole.
        /// </summary>
        protected Dictionary<Guid, UserProfileData> profileDataDictionary;

        [Inject] private ProgressProvider progressProvider;

        [Inject] private IRemoteRepository _remoteRepository;
        [Inject] private readonly ProgrammeLibrary programmeLibrary;

        public async UniTask Initialize()
        {
            await GetAllProfiles();
            await progressProvider.Initialize();
        }

        public async UniTask Reset()
        {
            // Both caches must be nulled before the reload, or GetAllProfiles would just return
            // the old dictionary.
            profileDataDictionary = null;
            profileData = null;

            await GetAllProfiles();
            await progressProvider.Reset();
        }

        public async Task<Dictionary<Guid, UserProfileData>> GetAllProfiles()
        {
            // Returns the cached instance itself, so callers see and share the same dictionary
            // that later saves and removals change.
            if (profileDataDictionary != null) return profileDataDictionary;

            var typedValue = await LoadCachedData<Dictionary<Guid, UserProfileData>>(PlayerPrefStrings.PlayerProfile);

            profileDataDictionary = typedValue;

            // LoadCachedData yields null when the PlayerPrefs entry is missing or empty; an empty
            // dictionary replaces it so later ContainsKey and indexer calls have something to work
            // on.
            if (profileDataDictionary == null)
            {
                profileDataDictionary = new Dictionary<Guid, UserProfileData>();
            }

            return profileDataDictionary;
        }

        public async UniTask<Dictionary<Guid, UserProgressData>> GetAllProgressForCurrentProgramme() {
            var progress = await progressProvider.GetProgressForCurrentProgramme();
            return await progress.GetProgressForAllUsers();
        }
        
        public async UniTask<UserProfileData> GetUserProfile()
        {
            if (profileData != null)
            {
                return profileData;
            }

            var typedValue = await LoadCachedData<UserProfileData>(PlayerPrefStrings.PlayerProfile);

            profileData = typedValue;

            // With nothing stored, a new default profile is cached and returned, so the result is
            // never null.
            if (profileData == null)
            {
                profileData = new UserProfileData();
            }

            return profileData;
        }

        public UserProfileData GetUserProfileByPlayerGuid(Guid playerGuid)
        {
            // Expects GetAllProfiles or Initialize to have filled the dictionary first; an unknown
            // Guid gives null rather than an exception.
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

        //When leaving a room we don't want to wait for progress or profile cloud save.
        public async UniTaskVoid SaveUserProgress(Guid userId, UserProgressData data)
        {
            // Without a current programme the progress is neither stored locally nor sent to the
            // remote repository.
            if (programmeLibrary.CurrentProgramme == null)
            {
                return;
            }
            var programmeProgress = await progressProvider.GetProgressForCurrentProgramme();
            // Local update and local Save come first; the remote upload gets the programme of the
            // progress object that was just saved.
            await programmeProgress.SetProgressForUser(userId, data);
            await programmeProgress.Save();

            await _remoteRepository.SaveUserProgress(userId, data, programmeProgress.Programme);

            await UniTask.CompletedTask;
        }

        //When leaving the profile view we don't want to wait for the cloud connection since it's not crucial for the experience
        public async UniTask SaveUserProfile(UserProfileData data)
        {
            // Needs PlayerGuid to have a value; an existing entry for that Guid is overwritten, a
            // new one is added, and then the whole dictionary is re-serialized to the PlayerPrefs
            // key.
            profileDataDictionary[data.PlayerGuid.Value] = data;

            PlayerPrefsUtils.SetString(PlayerPrefStrings.PlayerProfile, JsonConvert.SerializeObject(profileDataDictionary));

            await _remoteRepository.SaveUserData(data.PlayerGuid.Value, data);

            await UniTask.CompletedTask;
        }

        public async UniTask SyncProfiles()
        {
            // Pushes every cached profile to the remote repository in one call.
            await _remoteRepository.SaveAll(profileDataDictionary);
            await UniTask.CompletedTask;
        }
        
        public async UniTask<bool> RemoveUserAccount(Guid userId)
        {
            // Local profile and local progress are removed only when the remote removal reports
            // success; on false nothing local changes.
            var result = await _remoteRepository.Remove(userId);

            if (result)
            {
                if (profileDataDictionary.ContainsKey(userId))
                    profileDataDictionary.Remove(userId);

                PlayerPrefsUtils.SetString(PlayerPrefStrings.PlayerProfile, JsonConvert.SerializeObject(profileDataDictionary));
                await progressProvider.RemoveAllProgressForUser(userId);

                return true;
            }

            return false;
        }

        public async UniTask UpdateUserGrade(Guid username, int grade)
        {
            var progress = await progressProvider.GetProgressForCurrentProgramme();
            await progress.SetUserGrade(username, grade);
        }

        public async UniTask<bool> AccountNameIsAvailable(string accountName)
        {
            // Exact, case-sensitive match on PlayerName, so with "Sam" stored, "sam" still counts
            // as available.
            return !(await GetAllProfiles()).Values.Select(p =>
                p.PlayerName.Value).ToList().Contains(accountName);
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

            // A missing or empty entry gives default(T), which is null for reference types such as
            // the profile dictionary.
            return string.IsNullOrEmpty(cacheDataString) ? default(T) : JsonConvert.DeserializeObject<T>(cacheDataString);
        }
    }
}
