using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.Classroom;
using MelvoRio.CantWaitToLearn.User.Providers;
using MelvoRio.CantWaitToLearn.User.Services;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Placement.Controller
{
    /// <summary>
    /// The teacher's placements of the signed-in classroom user that the current player's progress
    /// has not processed yet, in the order the teacher made them.
    /// </summary>
    public class GoogleClassroomPlacementService
    {
        [Inject] private readonly ClassDataProvider classDataProvider;
        [Inject] private readonly ProgressProvider progressProvider;
        [Inject] private readonly IUserService userService;

        public async UniTask<List<PlacementData>> GetUnprocessedPlacementDataForCurrentUser(ALVERIXClass alverixClass, Programme.Model.Programme programme, string classroomUserProfileId)
        {
            var placements = await classDataProvider.GetPlacementDataForUser(alverixClass, programme, classroomUserProfileId);
            var progress = await (await progressProvider.GetProgressForProgramme(programme)).GetProgressForUser(userService.Profile.PlayerGuid.Value);
            var processed = progress.PlacementInfo?.ProcessedPlacementGuids;
            return placements.Where(p => processed == null || !processed.Contains(p.PlacementGuid)).ToList();
        }
    }
}
