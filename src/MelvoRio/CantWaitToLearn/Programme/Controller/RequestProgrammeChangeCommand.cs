/*
 * Guards a programme switch with enrollment and content checks before handing off to
 * ChangeProgrammeCommand. Execute first checks whether the signed-in user already has a grade
 * above zero in the target programme; if not, it runs enrollment, meaning an optional caregiver
 * lock for non-teachers and then grade selection, and a cancel there ends the flow.
 * LaunchProgramme then picks the grade, possibly overridden by the last unprocessed classroom
 * placement, and asks to download missing content. It then shows the global loader, switches the
 * programme, sets the gameworld scene, dispatches StartPlaySessionEvent and processes placements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Syvovo.Events;
using Syvovo.ScreenTransition;
using MelvoRio.CantWaitToLearn.App;
using MelvoRio.CantWaitToLearn.Authentication;
using MelvoRio.CantWaitToLearn.ChooseContext.Controller;
using MelvoRio.CantWaitToLearn.Classroom;
using MelvoRio.CantWaitToLearn.DownloadableContent;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Onboarding;
using MelvoRio.CantWaitToLearn.PlaySession.Events;
using MelvoRio.CantWaitToLearn.Placement.Controller;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.RemoteContent;
using MelvoRio.CantWaitToLearn.User.Providers;
using MelvoRio.CantWaitToLearn.User.Services;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Programme.Controller
{
    public class RequestProgrammeChangeCommand
    {
        [Inject(Id = LoaderInstances.GlobalLoader)] private readonly FadeLoaderView globalLoaderView;
        [Inject] private readonly IUserService userService;
        [Inject] private readonly IRemoteContentService remoteContentService;
        [Inject] private readonly ChangeProgrammeCommand.Factory changeProgrammeCommandFactory;
        [Inject] private readonly ProgressProvider progressProvider;
        [Inject] private readonly LaunchDownloadableContentCommand.Factory launchDownloadContentFactory;
        [Inject] private readonly GradeSelectionController gradeSelectionController;
        [Inject] private readonly DiContainer diContainer;
        [Inject] private readonly ProcessPlacementsCommand.Factory processPlacementsCommandFactory;
        [Inject] private readonly ClassDataProvider classDataProvider;
        [Inject] private readonly GameContextController gameContextController;
        [Inject] private readonly GoogleDataService googleDataService;
        [Inject] private readonly GoogleClassroomPlacementService googleClassroomPlacementService;
        [Inject] private readonly IEventDispatcher eventDispatcher;

        /// <summary>
        /// Resolved only when Execute runs with showCaregiverLock true; EnrollPlayerToProgramme
        /// reads it only under that same flag, so it is never used while unset.
        /// </summary>
        private CaregiverLockController caregiverLockController;
        private Model.Programme programme;
        
        public enum ProgrammeChangeResult
        {
            Success, Cancelled
        }

        public RequestProgrammeChangeCommand(Model.Programme programme)
        {
            this.programme = programme;
        }

        public async UniTask<ProgrammeChangeResult> Execute(bool showCaregiverLock = true)
        {
            if (showCaregiverLock)
            {
                caregiverLockController = diContainer.Resolve<CaregiverLockController>();
            }

            // A user counts as enrolled only with a stored PlayerGrade above zero; otherwise
            // enrollment must succeed before launching.
            if (!await CurrentUserHasValidProgressForProgramme(programme))
            {
                var enrollPlayerResult = await EnrollPlayerToProgramme(programme, showCaregiverLock);
                if (enrollPlayerResult == ProgrammeChangeResult.Cancelled) return enrollPlayerResult;
            }

            return await LaunchProgramme(programme);
        }

        private async UniTask<ProgrammeChangeResult> EnrollPlayerToProgramme(Model.Programme programme, bool showCaregiverLock = true)
        {
            // Teachers skip the lock, as does any caller passing showCaregiverLock false; any lock
            // result other than Correct cancels the change.
            if (!userService.Profile.IsTeacher & showCaregiverLock)
            {
                var caregiverLockResult = await caregiverLockController.RequestLockAndWaitForResult(includeTutorial: true, enableBrainExercises: false);
                if (caregiverLockResult != CaregiverLockController.LockResult.Correct)
                {
                    return ProgrammeChangeResult.Cancelled;
                }
            }
            
            // Starts hiding the global loader without awaiting it, so grade selection is not held
            // back by the hide.
            globalLoaderView.HideAsync(false).Forget();

            // Only a Confirmed grade selection counts as enrolled; any other result cancels the
            // whole change.
            var gradeSelectionResult = await gradeSelectionController.SelectAnyAvailable(userService.Profile.PlayerGuid.Value, programme);
            if (gradeSelectionResult != GradeSelectionController.ResultState.Confirmed)
            {
                return ProgrammeChangeResult.Cancelled;
            }

            return ProgrammeChangeResult.Success;
        }
        
        private async UniTask<ProgrammeChangeResult> LaunchProgramme(Model.Programme programme)
        {
            // Reads progress for the target programme, not the current one, because the switch has
            // not happened yet.
            var progress = await (await progressProvider.GetProgressForProgramme(programme)).GetProgressForUser(userService.Profile.PlayerGuid.Value);
            // PlayerGrade must have a value here: Execute arrives either with a stored grade above
            // zero or after a Confirmed grade selection.
            var currentGradeId = Grade.IdFromNumber(progress.PlayerGrade.Value);

            // In classroom mode with a class selected, the last unprocessed placement overrides
            // the grade; for placements at grades A then B, B wins, and with none the progress
            // grade stays.
            if (gameContextController.IsInClassroomMode && classDataProvider.CurrentClass != null)
            {
                var classroomProfile = await googleDataService.GetClassroomProfileOfAuthenticatedUser();
                var placements = await googleClassroomPlacementService.GetUnprocessedPlacementDataForCurrentUser(classDataProvider.CurrentClass, programme, classroomProfile.Id);
                var lastPlacement = placements.LastOrDefault();
                if (lastPlacement != null)
                    currentGradeId = lastPlacement.PlacedAt.LocationGradeId;
            }


            // Only a finished download lets the launch continue; a declined or failed download
            // returns Cancelled before the programme is switched.
            if (remoteContentService.GradeNeedsDownload(programme, currentGradeId))
            {
                var downloadConfirmation = await launchDownloadContentFactory.Create().ExecuteDownloadConfirmationForGrades(
                    true,
                    new Dictionary<Model.Programme, List<string>> {[programme] = new List<string> {currentGradeId}});

                if (downloadConfirmation.State != DownloadContentResult.ResultState.DownloadFinished) return ProgrammeChangeResult.Cancelled;
            }

            // The loader is shown and awaited before the switch, so the content reset runs behind
            // it.
            await globalLoaderView.ShowAsync(false);
            await changeProgrammeCommandFactory.Create(programme.Id).Execute();
            userService.GameworldScene = programme.Gameworld;
            // Dispatched after the switch, carrying the progress read before it and the Id of the
            // programme just made current.
            eventDispatcher.DispatchEvent(new StartPlaySessionEvent { At = DateTime.Now, UserProfileData = userService.Profile, UserProgressData = progress, ProgrammeId = programme.Id });
            // Placements are processed last, once the new programme is current and the session
            // event has gone out.
            await processPlacementsCommandFactory.Create().ProgressPlacementsForProgramme(programme);

            return ProgrammeChangeResult.Success;
        }

        /// <summary>
        /// Checking HasProgressForUser first avoids calling GetProgressForUser for a user with no
        /// stored progress.
        /// </summary>
        private async UniTask<bool> CurrentUserHasValidProgressForProgramme(Model.Programme programme)
        {
            var programmeProgress = await progressProvider.GetProgressForProgramme(programme);

            if (!await programmeProgress.HasProgressForUser(userService.Profile.PlayerGuid.Value)) return false;

            var progress = await programmeProgress.GetProgressForUser(userService.Profile.PlayerGuid.Value);
            // A missing grade or one of zero or below counts as not enrolled.
            return progress.PlayerGrade != null && progress.PlayerGrade.Value > 0;
        }



        /// <summary>
        /// Zenject factory taking the target Programme, which becomes the command's programme
        /// field.
        /// </summary>
        public class Factory : PlaceholderFactory<Model.Programme, RequestProgrammeChangeCommand>
        {
            public override RequestProgrammeChangeCommand Create(Model.Programme programme)
            {
                return base.Create(programme);
            }
        }
    }
}
