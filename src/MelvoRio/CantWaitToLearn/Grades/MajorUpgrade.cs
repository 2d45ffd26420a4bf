/*
 * A major upgrade's id and its minor upgrades, read from the grades JSON; Progress is attached at
 * run time and never serialized.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using MelvoRio.CantWaitToLearn.User.Models;

namespace MelvoRio.CantWaitToLearn.Grades
{
    public class MajorUpgrade
    {
        public string MajorUpgradeId { get; set; }
        public List<MinorUpgrade> MinorUpgrades { get; set; } = new List<MinorUpgrade>();

        [JsonIgnore] public MajorUpgradeProgress Progress { get; set; }
    }
}
