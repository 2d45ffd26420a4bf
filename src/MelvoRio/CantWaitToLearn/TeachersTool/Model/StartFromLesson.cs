/*
 * Serializable pair of a programme id and a lesson id, listed per class.
 */
using System;

namespace MelvoRio.CantWaitToLearn.TeachersTool.Model
{
    [Serializable]
    public class StartFromLesson
    {
        public string ProgrammeId;
        public string LessonId;
    }
}
