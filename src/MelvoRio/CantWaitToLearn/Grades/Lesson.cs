using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace MelvoRio.CantWaitToLearn.Grades
{
    /// <summary>A lesson: its exercises (Configuration) in order. The lock and completion flags are runtime state.</summary>
    public class Lesson
    {
        private static readonly Regex LocalizedTitleRegex = new Regex(@"(\d+)(?:\D+(\d+))?");

        public string LessonId { get; set; }
        public string LessonType { get; set; }
        public string ShortName { get; set; }
        public string DescriptionLocalizationKey { get; set; }
        public bool IsAssessment { get; set; }
        public List<ButtonConfig> Configuration { get; set; } = new List<ButtonConfig>();

        [JsonIgnore] public Building Building { get; set; }
        [JsonIgnore] public bool IsLastLessonOfTheGrade { get; set; }
        [JsonIgnore] public bool IsLocked { get; set; }
        [JsonIgnore] public bool IsCompleted { get; set; }
        [JsonIgnore] public bool RecentlyAdded { get; set; }
        [JsonIgnore] public bool JustUnlocked { get; set; }

        /// <summary>Reads the lesson number and the optional phase number from a title, e.g. "Lesson 12.3" gives 12 and 3.</summary>
        public static bool TryGetLocalizedTitleRegex(string title, out string lessonNumber, out string phaseNumber)
        {
            var match = LocalizedTitleRegex.Match(title ?? "");
            lessonNumber = match.Success ? match.Groups[1].Value : null;
            phaseNumber = match.Success && match.Groups[2].Success ? match.Groups[2].Value : null;
            return match.Success;
        }
    }
}
