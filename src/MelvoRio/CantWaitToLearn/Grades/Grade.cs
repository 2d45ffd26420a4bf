using System.Collections.Generic;
using System.Linq;

namespace MelvoRio.CantWaitToLearn.Grades
{
    /// <summary>A grade of the programme's curriculum ("content/gradesconfig.json"); ids are "grade-&lt;number&gt;".</summary>
    public class Grade
    {
        public string GradeId { get; set; }
        public bool IsDemoGrade { get; set; }
        public List<Building> Buildings { get; set; } = new List<Building>();

        public static string IdFromNumber(int gradeNumber) => $"grade-{gradeNumber}";

        /// <summary>The number at the end of the id; 0 when it has none.</summary>
        public static int NumberForId(string gradeId)
        {
            var digits = new string((gradeId ?? "").Reverse().TakeWhile(char.IsDigit).Reverse().ToArray());
            return digits.Length > 0 ? int.Parse(digits) : 0;
        }
    }
}
