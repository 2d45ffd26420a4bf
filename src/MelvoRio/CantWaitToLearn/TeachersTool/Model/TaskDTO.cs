/*
 * Serializable homework task assigned to a class for one programme lesson. isSent filters it in
 * GetAvailableHomework, and the whole task is passed to HomeworkUtils.IsEarlyOrExpired.
 */
using System;

namespace MelvoRio.CantWaitToLearn.TeachersTool.Model
{
    [Serializable]
    public class TaskDTO : BaseData
    {
        public string taskId;
        public string classId;
        public string name;
        public string programmeId;
        public string lessonId;
        public bool isSent;
        public bool isAllStudentsFinished;
        public long startDate;
        public long endDate;
    }
}
