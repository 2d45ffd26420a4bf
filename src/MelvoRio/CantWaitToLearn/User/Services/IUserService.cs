/*
 * Contract for the signed-in user's session state, with lookups and updates by player guid
 * alongside it.
 */
using System;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.User.Models;

namespace MelvoRio.CantWaitToLearn.User.Services
{
    /// <summary>
    /// The signed-in user: profile, progress in the current programme, and the session's state.
    /// </summary>
    public interface IUserService
    {
        UserProfileData Profile { get; set; }
        UserProgressData Progress { get; }
        /// <summary>
        /// UserService reports true whenever Profile is set; LogOut clears it.
        /// </summary>
        bool Authenticated { get; }
        Grade CurrentGradeConfig { get; }
        string GameworldScene { get; set; }
        /// <summary>
        /// In UserService this names the scene that was active before the latest scene change, once
        /// Initialize has run.
        /// </summary>
        string PreviousSceneName { get; }
        string LastExerciseId { get; set; }
        bool UpgradeMinorAvailable { get; set; }
        bool UpgradeMajorAvailable { get; set; }

        UniTask Initialize();
        UniTask LogOut();
        void SetCurrentProgress(UserProgressData progress);
        UserProfileData GetPlayerProfile(Guid playerGuid);
        UniTask<TimeSpan> GetTimePlayed(Guid playerGuid);
        UniTask<bool> RemoveUserAccount(Guid playerGuid);
        UniTask SetPlayerGrade(Guid playerGuid, int grade);
        UniTask SetPlayerCurrentBuilding(Guid playerGuid, string buildingId);
        /// <summary>
        /// In UserService this needs a signed-in user with progress set, and the score is kept as a
        /// whole number.
        /// </summary>
        void AddExerciseProgress(string exerciseId, float score, int stars);
        BuildingProgress GetNextBuildingProgress();
    }
}
