/*
 * Creates local user accounts from student forms, teacher forms or remote server records, and
 * checks account names, emails and passwords for them. Each create method validates first, then
 * drives the injected account builder through StartNewAccount, a run of setters and CreateAccount,
 * which yields the new account's Guid. The builder is one shared instance, so each create call
 * restarts it with StartNewAccount before setting fields. Email checks look at stored local
 * profiles first and only then ask the remote repository.
 */
using _UkraineMath.Scripts;
using _UkraineMath.Scripts.Login.Model;
using _UkraineMath.Scripts.Remote.User;
using _UkraineMath.Scripts.StudentRegistration.Model;
using _UkraineMath.Scripts.TeacherRegistration.Model;
using _UkraineMath.Scripts.Registration.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using ALVERIX.Utils;
using Cysharp.Threading.Tasks;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.User.Controllers;
using MelvoRio.CantWaitToLearn.User.Models;
using MelvoRio.CantWaitToLearn.User.Providers;
using Zenject;

namespace MelvoRio.CantWaitToLearn.User.Services
{
    public class UserManagementService : IUserManagementService
    {
        [Inject]
        private IUserDataProvider userDataProvider;
        [Inject]
        private IUserService _userService;
        [Inject]
        private readonly ProgrammeLibrary _programmeLibrary;
        [Inject]
        protected AccountBuilder accountBuilder;
        [Inject]
        private IRemoteRepository _remoteRepository;
        
        /// <summary>
        /// Only the email result can stop registration here: a false from IsEmailValid, including
        /// one caused by a lookup error, is logged and thrown as an Exception, which aborts the
        /// calling create method before the builder is touched.
        /// </summary>
        private async UniTask ValidateUserData(string name, string email)
        {
            var isNameAvailable = await IsAccountNameValid(name);
            
            var isEmailAvailable = await IsEmailValid(email);

            if (!isEmailAvailable)
            {
                Debug.LogError("This email is already registered");
                throw new Exception("This email is already registered");
            }
        }

        public async UniTask<bool> IsAccountNameValid(string accountName) =>
            await userDataProvider.AccountNameIsAvailable(accountName);


        /// <summary>
        /// An empty or null email counts as available, so such accounts pass validation.
        /// </summary>
        public async UniTask<bool> IsEmailValid(string email)
        {
            try
            {
                if (string.IsNullOrEmpty(email))
                    return true;

                email = email.Trim().ToLowerInvariant();
                var localIsTaken = (await userDataProvider.GetAllProfiles()).Values.Any(profile =>
                profile.PlayerMail?.Value?.ToLowerInvariant() == email);

                if (localIsTaken)
                    return false;

                // The remote lookup runs only when no local profile matched; the result is true
                // only when the response carries error code "WE", so a successful login or a null
                // response gives false.
                var remote = await _remoteRepository.Login(email);
                return remote?.Error?.ErrorCode == "WE";
            }
            catch (Exception ex)
            {
                Debug.LogError($"[UserManagementService] Error validating email: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// True only when the remote login returns a null Error; exceptions, including one from a
        /// null result, yield false.
        /// </summary>
        public async UniTask<bool> IsPasswordValid(LoginFormModel loginModel)
        {
            try
            {
                var result = await _remoteRepository.Login(loginModel);
                return result.Error == null;
            }
            catch (Exception e)
            {
                Debug.LogError($"[UserManagementService] Error validating password: {e.Message}");
                return false;
            }
        }


        /// <summary>
        /// Besides the shared fields, the student path also sets the playing place and gets a fresh
        /// code from CodeGenerator.Next.
        /// </summary>
        public async UniTask<Guid> CreateLocalUserFromStudentModel(StudentFormModel model)
        {
            await ValidateUserData(model.Name, model.Email);

            accountBuilder.StartNewAccount();
            accountBuilder.SetEmail(model.Email);
            accountBuilder.SetPassword(model.Password);
            accountBuilder.SetUsername(model.Name);
            accountBuilder.SetUserType(UserType.Student);
            accountBuilder.SetDataCollectionConsent(model.Agreement);
            accountBuilder.SetAge(model.Age);
            accountBuilder.SetAvatarId(model.AvatarId);
            accountBuilder.SetGender(model.Gender);
            accountBuilder.SetPlayingPlace(model.PlayingPlace);
            accountBuilder.SetEnrollments(model.Enrollments);
            accountBuilder.SetCode(CodeGenerator.Next());


            return await accountBuilder.CreateAccount();
        }

        /// <summary>
        /// Same sequence as the student path with UserType.Teacher, but no playing place is set.
        /// </summary>
        public async UniTask<Guid> CreateLocalUserFromTeacherModel(TeacherFormModel model)
        {
            await ValidateUserData(model.Name, model.Email);

            accountBuilder.StartNewAccount();
            accountBuilder.SetEmail(model.Email);
            accountBuilder.SetPassword(model.Password);
            accountBuilder.SetUsername(model.Name);
            accountBuilder.SetUserType(UserType.Teacher);
            accountBuilder.SetDataCollectionConsent(model.Agreement);
            accountBuilder.SetAge(model.Age);
            accountBuilder.SetAvatarId(model.AvatarId);
            accountBuilder.SetGender(model.Gender);
            accountBuilder.SetCode(CodeGenerator.Next());
            accountBuilder.SetEnrollments(model.Enrollments);

            return await accountBuilder.CreateAccount();
        }

        /// <summary>
        /// No password is set; the Guid and code come from the remote record instead of being
        /// generated.
        /// </summary>
        public async UniTask<Guid> CreateLocalUserFromRemoteData(RemoteUserDTO userDTO, RemoteProfileDTO profileDto)
        {
            await IsAccountNameValid(profileDto.name);

            // Only the exact string "Student" maps to a student; any other value, such as
            // "student" or null, becomes Teacher.
            var role = userDTO.role == "Student" ? UserType.Student : UserType.Teacher;

            accountBuilder.StartNewAccount();
            accountBuilder.SetGuid(userDTO.uuid);
            accountBuilder.SetEmail(userDTO.email);
            accountBuilder.SetUsername(profileDto.name);
            accountBuilder.SetUserType(role);
            accountBuilder.SetAge(profileDto.age);
            accountBuilder.SetAvatarId(profileDto.avatarId);
            accountBuilder.SetGender(profileDto.gender);

            // SetEnrollments is called only when the JSON parses; otherwise the builder keeps
            // whatever StartNewAccount left.
            if (JsonUtils.TryFromJson(profileDto.enrollments, out List<ProgrammeEnrollment> enrollments))
            {
                accountBuilder.SetEnrollments(enrollments);
            }

            accountBuilder.SetCode(userDTO.code);
            return await accountBuilder.CreateAccount();
        }


        /// <summary>
        /// Reads the stored profile and saves it back unchanged under the same guid.
        /// </summary>
        public async UniTaskVoid SyncWithALVERIX(Guid userGuid)
        {
            var userData = userDataProvider.GetUserProfileByPlayerGuid(userGuid);
            
            userDataProvider.SaveUserProfile(userGuid, userData);
        }
    }
}
