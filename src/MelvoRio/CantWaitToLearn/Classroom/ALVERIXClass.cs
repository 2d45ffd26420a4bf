using System.Collections.Generic;

namespace MelvoRio.CantWaitToLearn.Classroom
{
    /// <summary>
    /// A course with the settings the game keeps for it: starting grades by programme id and the
    /// teacher's student placements.
    /// </summary>
    public class ALVERIXClass
    {
        public string Id { get; }
        public string Name { get; }
        public Dictionary<string, int> StartingGrades { get; set; } = new Dictionary<string, int>();
        public List<ProgrammeStudentPlacement> StudentPlacements { get; set; } = new List<ProgrammeStudentPlacement>();

        public ALVERIXClass(string id, string name)
        {
            Id = id;
            Name = name;
        }
    }
}
