/*
 * Root of a programme's grades JSON: its grades, plus a filtered view that leaves out the grades
 * flagged as demo grades.
 */
using System.Collections.Generic;
using System.Linq;

namespace MelvoRio.CantWaitToLearn.Grades
{
    /// <summary>A programme's curriculum ("content/gradesconfig.json").</summary>
    public class GradesConfig
    {
        public List<Grade> Grades { get; set; } = new List<Grade>();

        public IEnumerable<Grade> NonDemoGrades => Grades.Where(g => !g.IsDemoGrade);
    }
}
