/*
 * Serializable metric row that PostMetric sends to the UserRates route, holding one parameter and
 * value per lesson exercise.
 */
using System;

namespace MelvoRio.CantWaitToLearn.TeachersTool.Model
{
    [Serializable]
    public class UserRateDTO : BaseData
    {
        public string lessonId;
        public string studentId;
        public string exerciseId;
        public string param;
        public string value;
    }
}
