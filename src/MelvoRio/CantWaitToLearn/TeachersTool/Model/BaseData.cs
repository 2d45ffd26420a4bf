/*
 * Serializable base that gives each teacher-tool record a uuid string.
 */
using System;

namespace MelvoRio.CantWaitToLearn.TeachersTool.Model
{
    [Serializable]
    public abstract class BaseData
    {
        public string uuid;
    }
}
