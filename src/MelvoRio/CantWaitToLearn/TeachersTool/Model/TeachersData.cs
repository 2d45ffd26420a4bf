/*
 * Serializable aggregate of the teacher-tool collections: users, profiles, classes, class
 * memberships, invites, progress, homework tasks and user rates. Each list starts empty, so a new
 * instance never holds a null collection.
 */
using System;
using System.Collections.Generic;

namespace MelvoRio.CantWaitToLearn.TeachersTool.Model
{
    [Serializable]
    public class TeachersData
    {
        public List<UserDTO> Users = new List<UserDTO>();
        public List<ProfileDTO> Profiles = new List<ProfileDTO>();
        public List<ClassDTO> Classes = new List<ClassDTO>();
        public List<ClassUser> ClassesAndUsers = new List<ClassUser>();
        public List<TeacherInvite> TeacherInvites = new List<TeacherInvite>();
        public List<ProgressDataDTO> Progress = new List<ProgressDataDTO>();
        public List<TaskDTO> Homework = new List<TaskDTO>();
        public List<UserRateDTO> UserRates = new List<UserRateDTO>();
    }
}
