/*
 * Load replaces the in-memory map with the stored JSON, and every other member works on that map.
 * Only Save writes it back, whether called directly or by SetUserGrade, so changes made through
 * Set, Ensure or Remove stay in memory until then. Reading progress for an unknown user adds an
 * empty entry, so reads can also grow the map. Grade ids come from the stored grade number through
 * Grade.IdFromNumber.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Syvovo.Events;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.User.Events;
using MelvoRio.CantWaitToLearn.User.Models;
using MelvoRio.CantWaitToLearn.User.Utils;
using MelvoRio.CantWaitToLearn.Utils;
using Zenject;

namespace MelvoRio.CantWaitToLearn.User.Providers
{
    /// <summary>
    /// Progress provider for one programme that keeps every user's progress on this device, as one
    /// JSON map by player guid in the programme's PlayerPrefs entry.
    /// </summary>
    public class LocalProgrammeProgressProvider : IProgrammeProgressProvider
    {
        /// <summary>
        /// Used only by SetUserGrade, to send the grade change event.
        /// </summary>
        [Inject] private readonly IEventDispatcher eventDispatcher;

        public Programme.Model.Programme Programme { get; private set; }
        /// <summary>
        /// Recomputed from Programme on every access.
        /// </summary>
        public string PersistencePlayerPrefsKey => UserDataPlayerPrefUtils.GetPlayerProgressPlayerPrefKeyForProgramme(Programme);

        /// <summary>
        /// Starts empty, so calls made before Load act on an empty map. Load later replaces it and
        /// drops any unsaved entries.
        /// </summary>
        private Dictionary<Guid, UserProgressData> progressDataByUserGuid = new Dictionary<Guid, UserProgressData>();

        public LocalProgrammeProgressProvider(Programme.Model.Programme programme)
        {
            Programme = programme;
        }

        public UniTask Load()
        {
            var json = PlayerPrefsUtils.GetString(PersistencePlayerPrefsKey);
            // A missing or empty string, or stored JSON that deserializes to null, all give a new
            // empty map.
            progressDataByUserGuid = (string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<Dictionary<Guid, UserProgressData>>(json))
                                     ?? new Dictionary<Guid, UserProgressData>();
            return UniTask.CompletedTask;
        }

        public UniTask Save()
        {
            PlayerPrefsUtils.SetString(PersistencePlayerPrefsKey, JsonConvert.SerializeObject(progressDataByUserGuid));
            return UniTask.CompletedTask;
        }

        public UniTask EnsureProgressForUser(Guid userGuid)
        {
            // An existing entry is kept, so repeated calls change nothing. A new entry is not
            // stored until Save.
            if (!progressDataByUserGuid.ContainsKey(userGuid))
                progressDataByUserGuid[userGuid] = new UserProgressData();
            return UniTask.CompletedTask;
        }

        public UniTask<bool> HasProgressForUser(Guid userGuid) => UniTask.FromResult(progressDataByUserGuid.ContainsKey(userGuid));

        public UniTask RemoveProgressForUser(Guid userGuid)
        {
            // Removing a guid that is not in the map does nothing.
            progressDataByUserGuid.Remove(userGuid);
            return UniTask.CompletedTask;
        }

        public async UniTask<UserProgressData> GetProgressForUser(Guid userGuid)
        {
            // Because of this, the indexer below always finds the key. An unknown user gets a new
            // UserProgressData added to the map.
            await EnsureProgressForUser(userGuid);
            return progressDataByUserGuid[userGuid];
        }

        public UniTask SetProgressForUser(Guid userGuid, UserProgressData userProgressData)
        {
            // Replaces any existing entry with the given instance.
            progressDataByUserGuid[userGuid] = userProgressData;
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// The live map: changing it changes the provider's state.
        /// </summary>
        public UniTask<Dictionary<Guid, UserProgressData>> GetProgressForAllUsers() => UniTask.FromResult(progressDataByUserGuid);

        /// <summary>
        /// Setting a grade clears the current building and saves before the grade change event is
        /// sent.
        /// </summary>
        public async UniTask SetUserGrade(Guid userGuid, int grade)
        {
            var progress = await GetProgressForUser(userGuid);
            // The flag, the grade and the cleared building are all set before Save, so the saved
            // JSON holds them when the event is sent.
            progress.FlaggedForRemoteSave = true;
            progress.PlayerGrade.Value = grade;
            progress.PlayerCurrentBuilding.Value = null;
            await Save();

            eventDispatcher.DispatchEvent(new UserGradeChangedEvent { PlayerGuid = userGuid, Programme = Programme, GradeNumber = grade });
        }

        /// <summary>
        /// The index read from PlayerGrade is passed to Grade.IdFromNumber to get the id.
        /// </summary>
        public async UniTask<string> GetCurrentUserGradeId(Guid userGuid) => Grade.IdFromNumber(await GetCurrentUserGradeIndex(userGuid));

        /// <summary>
        /// For an unknown user this first creates empty progress and returns its default grade
        /// value.
        /// </summary>
        public async UniTask<int> GetCurrentUserGradeIndex(Guid userGuid) => (await GetProgressForUser(userGuid)).PlayerGrade.Value;
    }
}
