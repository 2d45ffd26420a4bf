/*
 * Plain data holder for one user's profile as shown on screen, including the list of programme
 * enrollments, which starts empty rather than null.
 */
using System.Collections.Generic;
using MelvoRio.CantWaitToLearn.User.Controllers;

namespace _UkraineMath.Scripts.UserProfile.Model
{
    public class UserProfileViewModel
    {
        public string Id;
        public string AvatarId;
        public string Username;
        public string TotalTimePlayed;
        public string Age;
        public string Grade;
        public string City;
        public float TotalProgress;
        public bool IsTeacher;
        public List<ProgrammeEnrollment> Enrollments = new List<ProgrammeEnrollment>();
    }  
}
