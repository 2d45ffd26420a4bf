using Newtonsoft.Json;

namespace MelvoRio.CantWaitToLearn.Grades
{
    /// <summary>One exercise button of a lesson. The lock and completion flags are runtime state.</summary>
    public class ButtonConfig
    {
        public string ExerciseId { get; set; }
        public string ImageId { get; set; }
        public string DescriptionLocalizationKey { get; set; }
        public bool IsOptional { get; set; }
        public int MaxProgress { get; set; }

        [JsonIgnore] public bool IsLocked { get; set; }
        [JsonIgnore] public bool IsCompleted { get; set; }
        [JsonIgnore] public bool JustCompleted { get; set; }
        [JsonIgnore] public bool JustUnlocked { get; set; }
    }
}
