/*
 * An AbstractEvent payload holding a start time, the user's profile and progress data, and a
 * programme Id; RequestProgrammeChangeCommand dispatches it after switching programmes.
 */
using System;
using MelvoRio.CantWaitToLearn.User.Models;
using Syvovo.Events;

namespace MelvoRio.CantWaitToLearn.PlaySession.Events
{
    public class StartPlaySessionEvent : AbstractEvent
    {
        public DateTime At { get; set; }
        public UserProfileData UserProfileData { get; set; }
        public UserProgressData UserProgressData { get; set; }
        public string ProgrammeId { get; set; }
    }
}
