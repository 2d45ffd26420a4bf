/*
 * A minor upgrade's id from the grades JSON; its run-time Progress is left out of serialization.
 */
using Newtonsoft.Json;
using MelvoRio.CantWaitToLearn.User.Models;

namespace MelvoRio.CantWaitToLearn.Grades
{
    public class MinorUpgrade
    {
        public string MinorUpgradeId { get; set; }

        [JsonIgnore] public MinorUpgradeProgress Progress { get; set; }
    }
}
