/*
 * Collects registration data into one in-memory user profile and then persists it along with
 * starting progress. StartNewAccount must run first, because it is the only place the profile that
 * every setter and getter uses is created. CreateAccount saves the profile under its stored GUID.
 * Then, for each enrollment, it loads that programme's progress, sets the user's grade to the
 * enrollment's starting grade and saves it. Only after all of that does it mark the step Done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.Persistence;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.User.Providers;
using Zenject;
using _UkraineMath.Scripts.Registration.Model;

namespace MelvoRio.CantWaitToLearn.User.Controllers
{
    public class AccountBuilder
    {
        [Inject]
        readonly IUserDataProvider userDataProvider;
        
        [Inject]
        readonly ProgressProvider progressProvider;
        
        [Inject]
        readonly ProgrammeLibrary programmeLibrary;

        /// <summary>
        /// Only StartNewAccount (Started) and CreateAccount (Done) change this step.
        /// </summary>
        AccountBuilderStep currentStep;
        public AccountBuilderStep CurrentStep => currentStep;
        
        /// <summary>
        /// A new instance replaces this on each StartNewAccount call, so values set before that
        /// call and never saved are dropped.
        /// </summary>
        MelvoRio.CantWaitToLearn.User.Models.UserProfileData profile;

        public void StartNewAccount()
        {
            currentStep = AccountBuilderStep.Started;
            profile = new MelvoRio.CantWaitToLearn.User.Models.UserProfileData();
        }

        public void SetGuid(string userDtoUuid)
        {
            // Guid.Parse throws on null or on text not in a GUID format. The parsed value is the
            // key CreateAccount uses for both the profile and the progress saves.
            profile.PlayerGuid.Value = Guid.Parse(userDtoUuid);
        }

        public void SetEmail(string email)
        {
            profile.PlayerMail.Value = email;
        }

        public void SetPassword(string modelPassword)
        {
            profile.PlayerPassword.Value = modelPassword;
        }

        public void SetUsername(string username)
        {
            profile.PlayerName.Value = username;
        }

        public void SetUserType(UserType userType)
        {
            profile.PlayerType.Value = userType;
        }

        public bool GetDataCollectionConsent()
        {
            return profile.PlayerConsentPrefs.Value;
        }
        
        public void SetDataCollectionConsent(bool consentGiven)
        {
            profile.PlayerConsentPrefs.Value = consentGiven;
        }

        public void SetAge(int age)
        {
            profile.PlayerAge.Value = age;
        }

        public void SetYearOfBirth(int year)
        {
            profile.PlayerYearOfBirth.Value = year;
        }

        public void SetAvatarId(string modelAvatarId)
        {
            profile.PlayerAvatarId.Value = modelAvatarId;
        }

        public void SetGender(string gender)
        {
            profile.PlayerGender.Value = gender;
        }

        public void SetCode(string code)
        {
            profile.PlayerCode.Value = code;
        }

        public ProgrammeEnrollment GetEnrollmentForProgramme(Programme.Model.Programme programme)
        {
            // Returns null when no enrollment has the programme's id. If two enrollments share an
            // id, the earlier one in the list wins.
            return profile.Enrollments.Value.FirstOrDefault(enrollment => enrollment.ProgrammeId == programme.Id);
        }

        /// <summary>
        /// The profile is saved before any progress. The enrollments are then processed one at a
        /// time, each awaited in turn.
        /// </summary>
        public async UniTask<Guid> CreateAccount()
        {
            var userGuid = profile.PlayerGuid.Value;
            await userDataProvider.SaveUserProfile(userGuid, profile);
            
            if (profile.Enrollments.Value != null)
            {
                foreach (var enrollment in profile.Enrollments.Value)
                {
                    var programmeId = enrollment.ProgrammeId;
                    var programme = programmeLibrary.GetProgrammeById(programmeId);
                    var startingGrade = enrollment.StartingGrade;
                    
                    var programmeProgress = await progressProvider.GetProgressForProgramme(programme);
                    
                    var userProgress = await programmeProgress.GetProgressForUser(userGuid);
                    // The enrollment's starting grade overwrites whatever grade GetProgressForUser
                    // returned for this user.
                    userProgress.PlayerGrade.Value = startingGrade;

                    await programmeProgress.Save();
                }
            }
            
            // This is reached only if every save above completed. If any await throws, the step
            // stays Started and the exception reaches the caller.
            currentStep = AccountBuilderStep.Done;
            return userGuid;
        }

        public void SetPlayingPlace(PlayingPlace playingPlace)
        {
            // A null place stores the default value instead of a place.
            if (playingPlace == null) {
                profile.PlayerPlayingPlace.Value = default;
            } else {
                profile.PlayerPlayingPlace.Value = playingPlace;
            }
        }

        public void SetEnrollments(List<ProgrammeEnrollment> programmeEnrollments)
        {
            // The list is stored by reference, so later changes the caller makes to it also show
            // in the profile that CreateAccount saves.
            profile.Enrollments.Value = programmeEnrollments;
        }
    }

    /// <summary>
    /// Pairs a programme id with the grade the user starts at. CreateAccount writes that grade into
    /// the user's progress for that programme.
    /// </summary>
    [Serializable]
    public class ProgrammeEnrollment
    {
        public string ProgrammeId;
        public int StartingGrade;
    }
}
