using System.Collections.Generic;
using Cysharp.Threading.Tasks;

namespace MelvoRio.CantWaitToLearn.TeachersTool
{
    /// <summary>
    /// The student's side of the teacher-tool service: classes, homework and start lessons.
    /// </summary>
    public interface ITeacherToolStudentDataRepository : IProgressData, IHomeworkData
    {
        StudentDataTT Data { get; }
        List<string> GetLastUnlockedLesson(string programmeId);
        UniTask PostMetric(string metric, string lesson, string exercise, string value);
    }
}
