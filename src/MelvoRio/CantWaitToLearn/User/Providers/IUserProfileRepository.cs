/*
 * Besides per-profile reads and writes, it can Reset itself and return every user's progress for
 * the current programme. SaveUserProgress returns UniTaskVoid and cannot be awaited.
 * SaveUserProfile takes only the data, with no separate guid.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.User.Models;

namespace MelvoRio.CantWaitToLearn.User.Providers
{
    /// <summary>
    /// A store of profiles that UserDataProvider reads and writes through.
    /// </summary>
    public interface IUserProfileRepository
    {
        UniTask Initialize();
        UniTask Reset();
        UniTask<UserProfileData> GetUserProfile();
        UserProfileData GetUserProfileByPlayerGuid(Guid playerGuid);
        UniTask<UserProgressData> GetUserProgressByPlayerGuid(Guid playerGuid);
        Task<Dictionary<Guid, UserProfileData>> GetAllProfiles();
        UniTask<Dictionary<Guid, UserProgressData>> GetAllProgressForCurrentProgramme();
        UniTask UpdateUserGrade(Guid userId, int grade);
        UniTaskVoid SaveUserProgress(Guid userGuid, UserProgressData userProgressData);
        UniTask SaveUserProfile(UserProfileData data);
        UniTask<bool> RemoveUserAccount(Guid userGuid);
        UniTask<bool> AccountNameIsAvailable(string accountName);
        UniTask SyncProfiles();
    }
}
