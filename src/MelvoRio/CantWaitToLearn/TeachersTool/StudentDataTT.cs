/*
 * Serializable snapshot of one student's classes, class memberships, progress and tasks. The lists
 * are not initialized, so a new instance holds nulls until they are assigned.
 */
using System;
using System.Collections.Generic;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;

namespace MelvoRio.CantWaitToLearn.TeachersTool
{
    [Serializable]
    public class StudentDataTT
    {
        public List<ClassDTO> Classes;
        public List<ClassUser> ClassesAndUsers;
        public List<ProgressDTO> Progress;
        public List<TaskDTO> Tasks;
    }
}
