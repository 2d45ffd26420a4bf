/*
 * Talks to the remote backend through the injected HTTP client: it creates and reads users and
 * profiles, saves and loads compressed programme progress, and handles login, password reset,
 * lookup by code and teacher invites. Each call builds a request object or path, awaits the
 * client, and reduces the response to a flag, data or null. Saving a user posts the account first
 * and the profile second, and the account step fills in a missing password, email or code on the
 * passed data before sending.
 */
using System.Collections.Generic;
using System.Linq;
using _UkraineMath.Scripts;
using _UkraineMath.Scripts.Helpers;
using _UkraineMath.Scripts.Login.Model;
using _UkraineMath.Scripts.Remote.User;
using _UkraineMath.Scripts.ThirdPartyServices.RestSharpHttpClient;
using _UkraineMath.Scripts.ThirdPartyServices.RestSharpHttpClient.Types;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.User.Controllers;
using MelvoRio.CantWaitToLearn.User.Models;
using Zenject;
using Exception = System.Exception;
using Guid = System.Guid;

namespace MelvoRio.CantWaitToLearn.User.Providers
{
    public class RemoteRepository : IRemoteRepository
    {
        [Inject]
        private IHttpClient _httpClient;

        [Inject]
        private CompressedUserProgressTranslator progressTranslator;

        [Inject]
        private readonly ProgressProvider progressProvider;

        public async UniTask<bool> SaveAll(Dictionary<Guid, UserProfileData> profileDataDictionary)
        {
            // Iterates a copy, so entries added to or removed from the caller's dictionary while
            // the awaits are pending can't break the enumeration; the profile objects themselves
            // are still shared.
            var dict = new Dictionary<Guid, UserProfileData>(profileDataDictionary);
            
            // Saves run one at a time, account first and then profile, for each entry.
            foreach (var kvp in dict)
            {
                await SaveUser(kvp.Key, kvp.Value);
                await SaveUserProfile(kvp.Key, kvp.Value);
            }

            return true;
        }

        public async UniTask<bool> SaveUserData(Guid uuid, UserProfileData data)
        {
            await SaveUser(uuid, data);
            await SaveUserProfile(uuid, data);
            return true;
        }

        private async UniTask<bool> SaveUser(Guid uuid, UserProfileData data)
        {
            try
            {
                // A password that is empty or under 6 characters long, such as a 5-character one,
                // is replaced with a new Guid in 32-digit hex form without hyphens; like the email
                // and code below, the new value is written back onto the caller's data.
                if (string.IsNullOrEmpty(data.PlayerPassword.Value) || data.PlayerPassword.Value.Length < 6)
                {
                    data.PlayerPassword.Value = Guid.NewGuid().ToString("N");
                }

                if (string.IsNullOrEmpty(data.PlayerMail.Value))
                {
                    data.PlayerMail.Value = RandomEmailGenerator.Next(8, "alverix", "ua");
                }

                if (string.IsNullOrEmpty(data.PlayerCode.Value))
                {
                    data.PlayerCode.Value = CodeGenerator.Next();
                }

                var dto = new UserCreateDTO
                {
                    Uuid = uuid.ToString(),
                    Email = data.PlayerMail.Value,
                    Password = data.PlayerPassword.Value,
                    Role = data.IsTeacher ? "Teacher" : "Student",
                    Username = data.PlayerName.Value,
                    Code = data.PlayerCode.Value
                };

                // Any HTTP error makes this return false, and an exception anywhere in the method
                // also ends in false.
                var response = await _httpClient.PostAsync<string>("api/User/", dto);
                if (response == null || response.Error != null)
                {
                    Debug.LogError("SaveUser request HTTP CLIENT ERROR. " + response?.Error.ErrorMessage);
                    Debug.LogError("Request Status Code: " + response?.Status);
                    return false;
                }

                return true;
            }
            catch (Exception _)
            {

            }
            return false;
        }

        public async UniTask<bool> SaveUserProfile(Guid uuid, UserProfileData data)
        {
            // At least one enrollment is needed, because the starting grade and programme come
            // from the first one and First throws on an empty list; the full list is sent as a
            // JSON string, and a null gender is sent as gender-boy.
            var dto = new ProfileDTO
            {
                uuid = data.PlayerGuid.Value.ToString(),
                age = data.PlayerAge.Value,
                agreement = "true",
                avatarId = data.PlayerAvatarId?.Value,
                gender = data.PlayerGender.Value ?? "gender-boy",
                name = data.PlayerName.Value,
                playingPlace = data.PlayerPlayingPlace.Value.ToString(),
                StartingGrade = data.Enrollments.Value.First().StartingGrade.ToString(),
                StartingProgramme = data.Enrollments.Value.First().ProgrammeId,
                enrollments = JsonConvert.SerializeObject(data.Enrollments.Value)
            };

            var response = await _httpClient.PostAsync<string>("api/Profile/", dto);
            if (response == null || response.Error != null)
            {
                return false;
            }

            return true;
        }

        public async UniTask<string> SaveUserProgress(Guid userId, UserProgressData data, Programme.Model.Programme programme)
        {
            // The translator compresses the progress, which is then serialized to JSON and sent as
            // a string field of the request.
            var json = JsonConvert.SerializeObject(progressTranslator.GetCompressedUserProgress(userId, data, programme.Id));
            // Only the id ua-uk-math maps to Math; every other programme id is sent as Reading,
            // and GetUserProgress uses the same mapping to read it back.
            var prog = programme.Id == "ua-uk-math" ? "Math" : "Reading";
            var dto = new UserProgressSaveRequest
            {
                UserId = userId.ToString(),
                Progress = json,
                Programme = prog
            };

            var response = await _httpClient.PostAsync<string>(RemoteURL.USER_PROGRESS_POST, dto);
            if (response == null || response.Error != null)
            {
                // Callers get a string either way: this fixed message on failure, otherwise the
                // response body.
                return "Failed to save user progress";
            }

            return response.Data;
        }

        public async UniTask<CompressedUserProgress> GetUserProgress(Guid userId, Programme.Model.Programme programmeProgressProgramme)
        {
            var prog = programmeProgressProgramme.Id == "ua-uk-math" ? "Math" : "Reading";
            var response = await _httpClient.GetAsync<string>(RemoteURL.USER_PROGRESS + "/" + userId.ToString() + "/" + prog);

            // A null body yields null; otherwise the body is parsed as compressed progress JSON.
            if (response.Data == null)
            {
                return null;
            }
            
            return JsonConvert.DeserializeObject<CompressedUserProgress>(response.Data);
        }

        public async UniTask<bool> Remove(Guid userId)
        {
            var response = await _httpClient.DeleteAsync("api/User/" + userId.ToString());

            // Success is taken from the client's IsSuccessful flag; the body is not checked.
            return response.IsSuccessful;
        }

        public UniTask<ApiResponse<LoginResponseDto>> Login(LoginFormModel model)
        {
            var requestUser = LoginRequestDto.createFromLoginModel(model);

            return _httpClient.PostAsync<LoginResponseDto>("api/Auth/Login", requestUser);
        }

        public UniTask<ApiResponse<LoginResponseDto>> Login(string email)
        {
            // The email is appended to the path unchanged, and no body is sent.
            return _httpClient.PostAsync<LoginResponseDto>("/api/Auth/login-by-email/" + email, null);
        }

        public async UniTask<RemoteUserDTO> GetUser(Guid playerGuidValue)
        {
            var user = await _httpClient.GetAsync<RemoteUserDTO>("api/User/" + playerGuidValue.ToString());
            var e = user.Error;
            return user.Data;
        }

        public async UniTask<RemoteProfileDTO> GetUserProfile(Guid playerGuidValue)
        {
            var profile = await _httpClient.GetAsync<RemoteProfileDTO>("api/Profile/" + playerGuidValue.ToString());
            var e = profile.Error;
            return profile.Data;
        }

        public async UniTask<RemoteUserUuidDTO> GetUserUuid(string dataToken)
        {
            // The token is set on the shared client only for this one request and is reset right
            // after it returns.
            _httpClient.SetAuthToken(dataToken);
            var response = await _httpClient.GetAsync<RemoteUserUuidDTO>("api/User/uuid");
            var e = response.Error;
            _httpClient.ResetAuthToken();
            
            return response.Data;
        }

        public async UniTask<bool> PaswordResetSendToken(string email)
        {
            var result = await _httpClient.PostAsync<string>("api/PasswordReset/request", new { email });
            // Here success means the response carried data, while the reset call below counts any
            // response without an error as success.
            return result.Data != null;
        }

        public async UniTask<bool> PaswordResetSendReset(string token, string password)
        {
            var error =  (await _httpClient.PostAsync<string>("api/PasswordReset/reset", new { token, password })).Error;
            return error == null;
        }

        public async UniTask<bool> PaswordResetIsTokenValid(string token)
        {
            var isValid = await _httpClient.PostAsync<bool>("api/PasswordReset/validate", new TokenDTO { token = token });
            var e = isValid.Error;
            return isValid.Data;
        }

        public async UniTask<List<RemoteProfileDTO>> FindByCode(string code)
        {
            // The code is appended to the query string unchanged.
            var profile = await _httpClient.GetAsync<List<RemoteProfileDTO>>("api/User/all-by-code?code=" + code);
            var e = profile.Error;
            return profile.Data;
        }

        public async UniTask<string> AddTeacherRequest(string studentUuid, string teacherUuid)
        {
            var dto = new TeacherRequestDTO
            {
                studentUuid = studentUuid,
                teacherUuid = teacherUuid,
            };
            // This uses the non-generic post and returns the raw response content rather than
            // parsed data.
            var teacherRequest = await _httpClient.PostAsync("api/teacher-tool/TeacherInvites", dto);

            return teacherRequest.Content;
        }
    }
}
