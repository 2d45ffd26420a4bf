/*
 * Serializable class record whose equality and hashing use ClassId alone, so two records with the
 * same ClassId but a different name or uuid count as one in a HashSet.
 */
using System;
using System.Collections.Generic;

namespace MelvoRio.CantWaitToLearn.TeachersTool.Model
{
    [Serializable]
    public class ClassDTO : BaseData
    {
        public string ClassId;
        public string Name;
        public List<StartFromLesson> StartFromLessons;

        public override int GetHashCode()
        {
            return ClassId.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is ClassDTO other && ClassId == other.ClassId;
        }
    }
}
