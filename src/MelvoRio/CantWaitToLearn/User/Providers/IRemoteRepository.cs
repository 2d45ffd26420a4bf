/*
 * Account and profile calls to the server. Progress is sent as UserProgressData for a programme
 * but comes back as CompressedUserProgress. Login takes either a form model or just an email, and
 * both overloads return an ApiResponse wrapping LoginResponseDto. Password reset has three steps:
 * send a token to an email, check that a token is valid, and reset the password with the token.
 * FindByCode may return several profiles, and AddTeacherRequest links a student uuid to a teacher
 * uuid.
 */
using System;
using System.Collections.Generic;
using _UkraineMath.Scripts.Login.Model;
using _UkraineMath.Scripts.Remote.User;
using _UkraineMath.Scripts.ThirdPartyServices.RestSharpHttpClient.Types;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.User.Models;

namespace MelvoRio.CantWaitToLearn.User.Providers
{
    /// <summary>
    /// The game's server: accounts, profiles, progress, password reset and teacher invites.
    /// </summary>
    public interface IRemoteRepository
    {
        UniTask<bool> SaveAll(Dictionary<Guid, UserProfileData> profileDataDictionary);
        UniTask<bool> SaveUserData(Guid uuid, UserProfileData data);
        /// <summary>
        /// Returns a string rather than a success flag, unlike the profile writes.
        /// </summary>
        UniTask<string> SaveUserProgress(Guid userId, UserProgressData data, Programme.Model.Programme programme);
        UniTask<CompressedUserProgress> GetUserProgress(Guid userId, Programme.Model.Programme programmeProgressProgramme);
        UniTask<bool> Remove(Guid userId);
        UniTask<ApiResponse<LoginResponseDto>> Login(LoginFormModel model);
        UniTask<ApiResponse<LoginResponseDto>> Login(string email);
        UniTask<RemoteUserDTO> GetUser(Guid playerGuidValue);
        UniTask<RemoteProfileDTO> GetUserProfile(Guid playerGuidValue);
        UniTask<RemoteUserUuidDTO> GetUserUuid(string dataToken);
        UniTask<bool> PaswordResetSendToken(string email);
        UniTask<bool> PaswordResetSendReset(string token, string password);
        UniTask<bool> PaswordResetIsTokenValid(string token);
        UniTask<List<RemoteProfileDTO>> FindByCode(string code);
        UniTask<string> AddTeacherRequest(string studentUuid, string teacherUuid);
    }
}
