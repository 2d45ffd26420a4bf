/*
 * Acts only in classroom mode, with a current class and an authenticated user, and otherwise
 * returns at once. It fetches the user's classroom profile and asks
 * GoogleClassroomPlacementService for the placements not yet processed. It then writes the grade
 * of the last placement to the player's progress and saves it.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.Authentication;
using MelvoRio.CantWaitToLearn.ChooseContext.Controller;
using MelvoRio.CantWaitToLearn.Classroom;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Placement.Controller;
using MelvoRio.CantWaitToLearn.User.Providers;
using MelvoRio.CantWaitToLearn.User.Services;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Programme.Controller
{
    /// <summary>
    /// In classroom mode, moves the signed-in player to the grade of their last unprocessed
    /// placement in the programme; outside classroom mode it does nothing.
    /// </summary>
    public class ProcessPlacementsCommand
    {
        [Inject] private readonly GameContextController gameContextController;
        [Inject] private readonly ClassDataProvider classDataProvider;
        [Inject] private readonly GoogleDataService googleDataService;
        [Inject] private readonly GoogleClassroomPlacementService googleClassroomPlacementService;
        [Inject] private readonly IUserService userService;
        [Inject] private readonly ProgressProvider progressProvider;

        public async UniTask ProgressPlacementsForProgramme(Model.Programme programme)
        {
            if (!gameContextController.IsInClassroomMode || classDataProvider.CurrentClass == null || !userService.Authenticated) return;

            var classroomProfile = await googleDataService.GetClassroomProfileOfAuthenticatedUser();
            var placements = await googleClassroomPlacementService.GetUnprocessedPlacementDataForCurrentUser(classDataProvider.CurrentClass, programme, classroomProfile.Id);
            // Placements arrive in the order the teacher made them, so the last one is the latest.
            // Earlier ones are skipped, and an empty list leaves progress unchanged.
            var lastPlacement = placements.LastOrDefault();
            if (lastPlacement == null) return;

            var programmeProgress = await progressProvider.GetProgressForProgramme(programme);
            var progress = await programmeProgress.GetProgressForUser(userService.Profile.PlayerGuid.Value);
            // Only the grade is written here; the whole programme progress object is then saved.
            progress.PlayerGrade.Value = Grade.NumberForId(lastPlacement.PlacedAt.LocationGradeId);
            await programmeProgress.Save();
        }

        /// <summary>
        /// Zenject factory, so each use can create a fresh command with its fields injected.
        /// </summary>
        public class Factory : PlaceholderFactory<ProcessPlacementsCommand> { }
    }
}
