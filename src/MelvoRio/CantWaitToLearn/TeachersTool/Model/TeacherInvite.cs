/*
 * Serializable invite that links a teacher uuid to a student uuid.
 */
using System;

namespace MelvoRio.CantWaitToLearn.TeachersTool.Model
{
    [Serializable]
    public class TeacherInvite : BaseData
    {
        public string teacherUuid;
        public string studentUuid;
    }
}
