/*
 * On Start, picks a default building when none is set, sends the HUD back button to the
 * GamesPerBuilding scene, and awards each completed grade's diploma once. After yielding one
 * frame, it offers the next locked major upgrade and unlocks one locked minor upgrade. A major
 * upgrade is announced on OnOpenedRewardMajorRx, and the chosen id comes back through
 * OnMajorUpgradeReceivedRx, which unlocks it. Each change is saved under the profile's player
 * guid.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using MelvoRio.CantWaitToLearn.HUD;
using MelvoRio.CantWaitToLearn.Upgrades;
using MelvoRio.CantWaitToLearn.User.Providers;
using MelvoRio.CantWaitToLearn.User.Services;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Gameworld.Reading
{
    /// <summary>
    /// The game world: its map button opens the lesson map of the child's current building, and a
    /// major upgrade won there is revealed in the story when the world opens, and a minor one unlocked.
    /// </summary>
    public class GameworldReadingController : MonoBehaviour
    {
        [Inject] private IUserService userService;
        [Inject] private IUserDataProvider userDataProvider;
        [Inject] private ZenjectSceneLoader sceneLoader;
        [Inject] private HUDController hudController;
        [Inject] private UpgradeInfoProvider upgradeInfoProvider;
        [SerializeField] private GameworldStoryView story;

        public ISubject<MajorUpgradeStruc> OnOpenedRewardMajorRx { get; } = new Subject<MajorUpgradeStruc>();
        public ISubject<string> OnMajorUpgradeReceivedRx { get; } = new Subject<string>();

        public GameworldStoryView GetCurrentStory() => story;

        private async UniTaskVoid Start()
        {
            var buildings = userService.CurrentGradeConfig.Buildings;
            // With no current building, the grade's first building is used. If the grade has no
            // buildings, the value stays empty.
            if (string.IsNullOrEmpty(userService.Progress.PlayerCurrentBuilding.Value) && buildings.Count > 0)
                userService.Progress.PlayerCurrentBuilding.Value = buildings[0].BuildingId;
            hudController.OnBackButton = () => sceneLoader.LoadScene("GamesPerBuilding");
            OnMajorUpgradeReceivedRx.Subscribe(OnMajorUpgradeReceived).AddTo(this);
            var gradeId = userService.CurrentGradeConfig.GradeId;
            // The diploma is marked and saved before it is shown, so it is awarded only once per
            // grade.
            if (userService.Progress.CompletedGrade(gradeId) && !userService.Progress.AwardedDiplomaForGrade(gradeId))
            {
                userService.Progress.MarkDiplomaForGradeAsAwarded(gradeId);
                SaveProgress();
                hudController.AwardDiploma();
            }

            // Start methods of other components run within the same frame, so after this yield
            // their subscriptions to OnOpenedRewardMajorRx are in place.
            await UniTask.Yield();
            // Picks the first upgrade of the current building with no progress record or still
            // locked.
            var upgrade = CurrentBuildingUpgrades().FirstOrDefault(u => u.Progress == null || u.Progress.IsLocked);
            if (userService.UpgradeMajorAvailable && upgrade != null)
                OnOpenedRewardMajorRx.OnNext(new MajorUpgradeStruc { nextId = upgrade.MajorUpgradeId });
            var minor = CurrentBuilding().SelectMany(upgradeInfoProvider.GetLockedMinorUpgradesForCurrentBuildingStage).FirstOrDefault();
            // A minor upgrade without a progress record is not unlocked, and the availability flag
            // stays set.
            if (userService.UpgradeMinorAvailable && minor?.Progress != null)
            {
                minor.Progress.IsLocked = false;
                userService.UpgradeMinorAvailable = false;
                SaveProgress();
            }
        }

        private System.Collections.Generic.IEnumerable<Grades.Building> CurrentBuilding() =>
            userService.CurrentGradeConfig.Buildings.Where(b => b.BuildingId == userService.Progress.PlayerCurrentBuilding.Value);

        private System.Collections.Generic.IEnumerable<Grades.MajorUpgrade> CurrentBuildingUpgrades() => CurrentBuilding().SelectMany(b => b.MajorUpgrades);

        /// <summary>
        /// The player guid must have a value here; the save call's result is not awaited.
        /// </summary>
        private void SaveProgress() => userDataProvider.SaveUserProgress(userService.Profile.PlayerGuid.Value, userService.Progress);


        private void OnMajorUpgradeReceived(string majorUpgradeId)
        {
            var upgrade = CurrentBuildingUpgrades().FirstOrDefault(u => u.MajorUpgradeId == majorUpgradeId);
            // An id not found in the current building still clears the availability flag and
            // saves.
            if (upgrade?.Progress != null) upgrade.Progress.IsLocked = false;
            userService.UpgradeMajorAvailable = false;
            SaveProgress();
        }
    }
}
