using System;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.TeachersTool;
using MelvoRio.CantWaitToLearn.User.Models;
using MelvoRio.CantWaitToLearn.User.Providers;
using Zenject;

namespace MelvoRio.CantWaitToLearn.User.Services
{
    /// <summary>
    /// Signs in a profile stored on this device; no password is asked here.
    /// </summary>
    public class UserAuthService : IUserAuthService
    {
        [Inject] private readonly IUserService userService;
        [Inject] private readonly IUserDataProvider userDataProvider;
        [Inject] private readonly ProgrammeLibrary programmeLibrary;
        [Inject] private readonly TeacherToolStudentDataRepository teacherToolStudentData;

        /// <summary>
        /// The user's progress is taken from the current programme, if one is chosen; otherwise it
        /// is set when a programme is chosen.
        /// </summary>
        public async UniTask<UserProfileData> Login(Guid playerGuid)
        {
            var profile = userDataProvider.GetUserProfileByPlayerGuid(playerGuid);
            userService.Profile = profile;
            userService.SetCurrentProgress(programmeLibrary.HasCurrentProgramme ? await userDataProvider.GetUserProgressByPlayerGuid(playerGuid) : null);
            // The game world's HUD reads the pupil's classes and homework when it starts.
            await teacherToolStudentData.FetchDataAsync();
            return profile;
        }
    }
}
