/*
 * Per-course settings stored through googleDataService: a starting grade per programme id, and per
 * programme a list of student placements, each with a placement Guid, a player id and a location.
 * GCClassDataRepository reads this to build ALVERIXClass objects and writes it back when grades or
 * placements change.
 */
using System;
using System.Collections.Generic;

namespace MelvoRio.CantWaitToLearn.Classroom
{
    [Serializable]
    public class ClassConfig
    {
        public List<ProgrammeStartingGrade> StartingGrades { get; set; } = new List<ProgrammeStartingGrade>();
        public List<ProgrammeStudentPlacement> StudentPlacements { get; set; } = new List<ProgrammeStudentPlacement>();
    }

    [Serializable]
    public class ProgrammeStartingGrade
    {
        public string ProgrammeId { get; set; }
        public int StartingGrade { get; set; }
    }

    [Serializable]
    public class ProgrammeStudentPlacement
    {
        public string ProgrammeId { get; set; }
        /// <summary>
        /// Has no initializer, so it is null unless set; the repository gives each new entry it
        /// creates an empty list.
        /// </summary>
        public List<PlacementData> PlacementDatas { get; set; }
    }

    [Serializable]
    public class PlacementData
    {
        public Guid PlacementGuid { get; set; }
        public string PlayerId { get; set; }
        public PlacementLocation PlacedAt { get; set; }
    }

    [Serializable]
    public class PlacementLocation
    {
        public string LocationId { get; set; }
        public PlacementLocationType LocationType { get; set; }
        public string LocationGradeId { get; set; }
    }
}
