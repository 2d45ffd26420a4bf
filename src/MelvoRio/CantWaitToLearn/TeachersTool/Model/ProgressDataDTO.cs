/*
 * Serializable progress of one student in one programme, held as a list of lesson progress that
 * starts empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace MelvoRio.CantWaitToLearn.TeachersTool.Model
{
    [Serializable]
    public class ProgressDataDTO
    {
        public string uuid;
        public string StudentId;
        public string ProgrammeId;
        public List<LessonProgress> Lessons = new List<LessonProgress>();
    }
}
