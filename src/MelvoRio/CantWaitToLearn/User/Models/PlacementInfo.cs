/*
 * Serializable record of a placement location and the GUIDs of placements already processed.
 */
using System;
using System.Collections.Generic;
using MelvoRio.CantWaitToLearn.Classroom;

namespace MelvoRio.CantWaitToLearn.User.Models
{
    [System.Serializable]
    public class PlacementInfo
    {
        public PlacementLocation PlacedAt { get; set; }
        public List<Guid> ProcessedPlacementGuids { get; set; } = new List<Guid>();
    }
}
