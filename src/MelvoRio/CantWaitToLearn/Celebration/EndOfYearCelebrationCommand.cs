/*
 * Opens the end-of-year celebration scene over the current one and passes the player's details
 * into it. OpenForCurrent collects the avatar id, name, programme label and grade index from the
 * user profile, the current programme and its progress, then hands them to Open. Open packs them
 * into a CelebrationViewData and loads the "Celebration" scene additively. The data is bound only
 * for CelebrationSceneInstaller, so no other class in that scene can receive it.
 */
using Cysharp.Threading.Tasks;
using UnityEngine.SceneManagement;
using MelvoRio.CantWaitToLearn.User.Services;
using Zenject;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.User.Providers;
using MelvoRio.CantWaitToLearn.Celebration.Context;
using System;

namespace MelvoRio.CantWaitToLearn.Celebration
{
    /// <summary>
    /// Marker event with no data of its own.
    /// </summary>
    public class CelebrationClosedEvent : Syvovo.Events.AbstractEvent
    {
    }

    public class EndOfYearCelebrationCommand
    {
        //Inject
        [Inject]
        protected ZenjectSceneLoader sceneLoader;

        [Inject] private IUserService             userService;
        [Inject] private ProgressProvider         progressProvider;
        [Inject] private ProgrammeLibrary         programmeLibrary;
        //End Inject

        public async UniTask OpenForCurrent()
        {
            var userProfile        = userService.Profile;
            // Progress must be awaited first, because the grade lookup below needs the returned
            // service and the player's GUID.
            var progressService    = await progressProvider.GetProgressForCurrentProgramme();
            var playerAvatarId     = userProfile.PlayerAvatarId.Value;
            var playerName         = userProfile.PlayerName.Value;
            var programmeLabel     = programmeLibrary.CurrentProgramme.Label;
            var currentGradeNumber = await progressService.GetCurrentUserGradeIndex(userProfile.PlayerGuid.Value);

            await Open(playerAvatarId, playerName, programmeLabel, currentGradeNumber);
        }

        public async UniTask Open(string playerAvatarId, string playerName, string programmeLabel, int gradeNumber)
        {
            var celebrationViewData = new CelebrationViewData()
            {
                playerAvatarId = playerAvatarId,
                playerName     = playerName,
                programmeLabel = programmeLabel,
                gradeNumber    = gradeNumber,
            };
            // Additive mode keeps the scenes already loaded; the lambda adds bindings to the new
            // scene's container.
            await sceneLoader.LoadSceneAsync("Celebration", LoadSceneMode.Additive, container =>
            {
                container
                    .BindInstance(celebrationViewData)
                    .WhenInjectedInto<CelebrationSceneInstaller>();
            });
        }

        /// <summary>
        /// Create only forwards to PlaceholderFactory, so each instance gets its injected fields
        /// from the container.
        /// </summary>
        public class Factory : PlaceholderFactory<EndOfYearCelebrationCommand>
        {
            public override EndOfYearCelebrationCommand Create()
            {
                return base.Create();
            }
        }
    }
}
