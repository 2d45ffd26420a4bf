/*
 * Serializable user record whose id, search id, role and last-enter time are all strings.
 */
using System;

namespace MelvoRio.CantWaitToLearn.TeachersTool.Model
{
    [Serializable]
    public class TeacherToolUserDTO : BaseData
    {
        public string userId;
        public string fastSearchId;
        public string role;
        public string lastEnterTime;
    }
}
