/*
 * Shares most of its members with IUserProfileRepository. It adds switching by game context mode,
 * setting a user's progress from the server's compressed form for a programme, and Sync.
 * SaveUserProgress returns UniTaskVoid, so callers cannot await it or see its failure.
 * GetAllProfiles returns a standard Task, not a UniTask.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.ChooseContext.Controller;
using MelvoRio.CantWaitToLearn.User.Models;

namespace MelvoRio.CantWaitToLearn.User.Providers
{
    /// <summary>
    /// The profiles on this device and their progress; Initialize must complete before the other
    /// calls.
    /// </summary>
    public interface IUserDataProvider
    {
        UniTask Initialize();
        UniTask SwitchProviderType(GameContextMode contextMode);
        UniTask<UserProfileData> GetUserProfile();
        UserProfileData GetUserProfileByPlayerGuid(Guid playerGuid);
        UniTask<UserProgressData> GetUserProgressByPlayerGuid(Guid playerGuid);
        Task<Dictionary<Guid, UserProfileData>> GetAllProfiles();
        UniTask UpdateUserGrade(Guid userId, int grade);
        UniTaskVoid SaveUserProgress(Guid userGuid, UserProgressData userProgressData);
        UniTask SaveUserProfile(Guid userId, UserProfileData data);
        UniTask<bool> RemoveUserAccount(Guid userGuid);
        UniTask SetUserProgress(Guid userGuid, CompressedUserProgress compressedProgress, Programme.Model.Programme programme);
        UniTask<bool> AccountNameIsAvailable(string accountName);
        UniTask Sync();
    }
}
