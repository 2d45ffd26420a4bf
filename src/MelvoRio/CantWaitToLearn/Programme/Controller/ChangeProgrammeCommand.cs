/*
 * Switches the app's current programme and refreshes what depends on it. Execute looks the
 * programme up by Id in ProgrammeLibrary and makes it current. It then awaits, in order, a content
 * reset, population and saving of the signed-in user's progress, and a push of that progress to
 * the user service. Both progress steps return at once when no user is authenticated, so a guest
 * switch only reloads content. Both call GetProgressForCurrentProgramme, so they run only after
 * the library's current programme has changed.
 */
using System;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.User.Controllers;
using MelvoRio.CantWaitToLearn.User.Providers;
using MelvoRio.CantWaitToLearn.User.Services;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Programme.Controller
{
    public class ChangeProgrammeCommand
    {
        [Inject] private readonly ProgrammeLibrary programmeLibrary;

        [Inject] private readonly IUserService userService;
        [Inject] private readonly ProgressProvider progressProvider;
        [Inject] private readonly PopulateProgressDataCommand.Factory populateProgressDataCommandFactory;
        [Inject] private readonly ResetCurrentProgrammeContentCommand.Factory resetCurrentContentProgrammeFactory;

        private string programmeId;

        public ChangeProgrammeCommand(string programmeId)
        {
            this.programmeId = programmeId;
        }

        public async UniTask Execute()
        {
            // GetProgrammeById returns null for an unknown Id, and SetCurrentProgramme stores that
            // null, so the reset step then returns early on HasCurrentProgramme.
            var programme = programmeLibrary.GetProgrammeById(programmeId);
            programmeLibrary.SetCurrentProgramme(programme);

            await resetCurrentContentProgrammeFactory.Create().Execute();
            await EnsureUserDataProgressForAuthenticatedUser();
            await NotifyUserServiceOfProgressChange();
        }
        
        private async UniTask NotifyUserServiceOfProgressChange()
        {
            if (!userService.Authenticated)
            {
                return;
            }

            // Precondition: an authenticated profile has a PlayerGuid, since Value throws on an
            // empty nullable.
            var userGuid = userService.Profile.PlayerGuid.Value;            
            // The first await resolves the programme-wide progress store, the second the user's
            // entry in it.
            var progressData = await (await progressProvider.GetProgressForCurrentProgramme()).GetProgressForUser(userGuid);

            userService.SetCurrentProgress(progressData);
        }

        private async UniTask EnsureUserDataProgressForAuthenticatedUser()
        {
            if (!userService.Authenticated)
            {
                return;
            }
            
            var userGuid = userService.Profile.PlayerGuid.Value;
            var programmeProgress = await progressProvider.GetProgressForCurrentProgramme();
            var progress = await programmeProgress.GetProgressForUser(userGuid);
            await populateProgressDataCommandFactory.Create().Execute(progress);


            // Saves the programme-level progress after population, so whatever population changed
            // in the user's entry is written out.
            await programmeProgress.Save();
        }

        /// <summary>
        /// Zenject factory whose string argument becomes the programmeId; Create also fills the
        /// injected fields.
        /// </summary>
        public class Factory : PlaceholderFactory<string, ChangeProgrammeCommand>
        {
            public override ChangeProgrammeCommand Create(string programmeId)
            {
                return base.Create(programmeId);
            }
        }
    }
}
