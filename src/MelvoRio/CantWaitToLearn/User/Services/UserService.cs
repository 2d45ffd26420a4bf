/*
 * Keeps the signed-in user's profile and current progress in memory, while stored reads and writes
 * go through the user data provider and the per-programme ProgressProvider. UserAuthService.Login
 * sets Profile and calls SetCurrentProgress, and LogOut clears both. CurrentGradeConfig,
 * GetNextBuildingProgress and AddExerciseProgress read Progress, and AddExerciseProgress also
 * reads Profile. They throw NullReferenceException when these are null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine.SceneManagement;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.User.Models;
using MelvoRio.CantWaitToLearn.User.Providers;
using Zenject;

namespace MelvoRio.CantWaitToLearn.User.Services
{
    public class UserService : IUserService
    {
        [Inject] private readonly IUserDataProvider userDataProvider;
        [Inject] private readonly ProgressProvider progressProvider;
        [Inject] private readonly ProgrammeLibrary programmeLibrary;
        [Inject] private readonly IGradeDataProvider gradeDataProvider;

        /// <summary>
        /// Name of the active scene as last seen; PreviousSceneName is copied from it on each scene
        /// change.
        /// </summary>
        private string currentSceneName = "";

        public UserProfileData Profile { get; set; }
        public UserProgressData Progress { get; private set; }
        public bool Authenticated => Profile != null;

        /// <summary>
        /// The curriculum grade that the signed-in user's progress is in.
        /// </summary>
        public Grade CurrentGradeConfig => gradeDataProvider.Grades.FirstOrDefault(grade => grade.GradeId == Grade.IdFromNumber(Progress.PlayerGrade.Value));

        public string GameworldScene { get; set; }
        public string PreviousSceneName { get; private set; } = "";
        public string LastExerciseId { get; set; }
        public bool UpgradeMinorAvailable { get; set; }
        public bool UpgradeMajorAvailable { get; set; }

        /// <summary>
        /// Starts following the active scene, so PreviousSceneName names the scene left last.
        /// </summary>
        public UniTask Initialize()
        {
            currentSceneName = SceneManager.GetActiveScene().name;
            // Example: with Menu active, a change to World sets PreviousSceneName to Menu and
            // currentSceneName to World.
            SceneManager.activeSceneChanged += (_, next) =>
            {
                PreviousSceneName = currentSceneName;
                currentSceneName = next.name;
            };
            return UniTask.CompletedTask;
        }

        public UniTask LogOut()
        {
            Profile = null;
            Progress = null;
            return UniTask.CompletedTask;
        }

        public void SetCurrentProgress(UserProgressData progress)
        {
            Progress = progress;
        }

        public UserProfileData GetPlayerProfile(Guid playerGuid) => userDataProvider.GetUserProfileByPlayerGuid(playerGuid);

        /// <summary>
        /// The user's playtime summed over every programme.
        /// </summary>
        public async UniTask<TimeSpan> GetTimePlayed(Guid playerGuid)
        {
            var total = TimeSpan.Zero;
            foreach (var programme in programmeLibrary.Programmes)
            {
                // Each programme's provider is loaded on first use through ProgressProvider.
                // Example: 10 and 25 minutes in two programmes give 35 minutes.
                total += (await progressProvider.GetUserProgressForProgramme(programme.Id, playerGuid)).TotalPlaytime.Value;
            }
            return total;
        }

        /// <summary>
        /// Removing the signed-in user's account also signs them out.
        /// </summary>
        public async UniTask<bool> RemoveUserAccount(Guid playerGuid)
        {
            var isRemoved = await userDataProvider.RemoveUserAccount(playerGuid);
            // Only a successful removal of the signed-in user's own guid signs out; removing
            // another account leaves the session as it is.
            if (isRemoved && Profile != null && Profile.PlayerGuid.Value == playerGuid)
            {
                await LogOut();
            }
            return isRemoved;
        }

        public async UniTask SetPlayerGrade(Guid playerGuid, int grade)
        {
            await userDataProvider.UpdateUserGrade(playerGuid, grade);
        }

        public async UniTask SetPlayerCurrentBuilding(Guid playerGuid, string buildingId)
        {
            var progress = await userDataProvider.GetUserProgressByPlayerGuid(playerGuid);
            progress.PlayerCurrentBuilding.Value = buildingId;
            userDataProvider.SaveUserProgress(playerGuid, progress);
        }

        /// <summary>
        /// Adds the score to the exercise in the signed-in user's progress and saves it.
        /// </summary>
        public void AddExerciseProgress(string exerciseId, float score, int stars)
        {
            // Walks every building of every grade in order and stops at the first one whose
            // AddGameProgress returns non-null. The score is truncated to int, so 87.9 becomes 87.
            foreach (var buildingProgress in Progress.Grades.Values.SelectMany(grade => grade.Buildings.Values))
            {
                if (buildingProgress.AddGameProgress(exerciseId, (int)score, stars) != null) break;
            }
            // The version bump, remote-save flag and local save run even when no building took the
            // exercise.
            Progress.BumpVersion();
            Progress.FlaggedForRemoteSave = true;
            userDataProvider.SaveUserProgress(Profile.PlayerGuid.Value, Progress);
        }

        /// <summary>
        /// The building after the user's current one in the current grade; null after the last.
        /// </summary>
        public BuildingProgress GetNextBuildingProgress()
        {
            var buildings = CurrentGradeConfig.Buildings;
            var index = buildings.FindIndex(building => building.BuildingId == Progress.PlayerCurrentBuilding.Value);
            // Example: with buildings A, B, C and current B, index 1 gives C. Current C gives
            // index 2, and 3 >= 3, so null. An unknown current building gives -1, so null.
            if (index < 0 || index + 1 >= buildings.Count) return null;
            // Also null when Progress has no entry for the grade; a missing building id gives the
            // dictionary value type's default.
            return Progress.GetGradeProgress(CurrentGradeConfig.GradeId)?.Buildings.GetValueOrDefault(buildings[index + 1].BuildingId);
        }
    }
}
