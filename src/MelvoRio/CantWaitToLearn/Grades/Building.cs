using System.Collections.Generic;
using Newtonsoft.Json;

namespace MelvoRio.CantWaitToLearn.Grades
{
    /// <summary>A building of a grade: its lessons and upgrades. The lock flags are runtime state.</summary>
    public class Building
    {
        public string BuildingId { get; set; }
        public List<Lesson> Lessons { get; set; } = new List<Lesson>();
        public List<MajorUpgrade> MajorUpgrades { get; set; } = new List<MajorUpgrade>();

        /// <summary>Set when the grades config is loaded.</summary>
        [JsonIgnore] public Grade Grade { get; set; }
        [JsonIgnore] public bool IsLocked { get; set; }
        [JsonIgnore] public bool IsUnlockable { get; set; }
    }
}
