using System.Collections.Generic;
using System.Linq;
using MelvoRio.CantWaitToLearn.Grades;

namespace MelvoRio.CantWaitToLearn.Upgrades
{
    /// <summary>
    /// Tells a building's locked and unlocked upgrades from their progress. A building's stage is
    /// the number of its completed assessments; each stage earns the minor upgrades of the major
    /// upgrade of the same index.
    /// </summary>
    public class UpgradeInfoProvider
    {
        private static bool IsLocked(MajorUpgrade upgrade) => upgrade.Progress == null || upgrade.Progress.IsLocked;
        private static bool IsLocked(MinorUpgrade upgrade) => upgrade.Progress == null || upgrade.Progress.IsLocked;

        public IEnumerable<MajorUpgrade> GetUnlockedMajorUpgradesForBuilding(Building building) => building.MajorUpgrades.Where(u => !IsLocked(u));
        public IEnumerable<MajorUpgrade> GetLockedMajorUpgradesForBuilding(Building building) => building.MajorUpgrades.Where(IsLocked);

        public IEnumerable<MinorUpgrade> GetUnlockedMinorUpgradesForCurrentBuildingStage(Building building) => CurrentStageMinorUpgrades(building).Where(u => !IsLocked(u));
        public IEnumerable<MinorUpgrade> GetLockedMinorUpgradesForCurrentBuildingStage(Building building) => CurrentStageMinorUpgrades(building).Where(IsLocked);

        private static IEnumerable<MinorUpgrade> CurrentStageMinorUpgrades(Building building)
        {
            var stage = building.Lessons.Count(l => l.IsAssessment && l.IsCompleted);
            return stage < building.MajorUpgrades.Count ? building.MajorUpgrades[stage].MinorUpgrades : Enumerable.Empty<MinorUpgrade>();
        }
    }
}
