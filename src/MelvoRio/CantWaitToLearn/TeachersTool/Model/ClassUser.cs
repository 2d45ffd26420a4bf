/*
 * Serializable link between a class and a user. Equality requires both classUuid and userUuid to
 * match and ignores the record's own uuid, so hash sets merge repeated links.
 */
using System;

namespace MelvoRio.CantWaitToLearn.TeachersTool.Model
{
    [Serializable]
    public class ClassUser : BaseData
    {
        public string classUuid;
        public string userUuid;

        public override int GetHashCode()
        {
            return classUuid.GetHashCode() + userUuid.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is ClassUser other && classUuid == other.classUuid && userUuid == other.userUuid;
        }
    }
}
