using System;

namespace MelvoRio.CantWaitToLearn.TeachersTool.Model
{
    /// <summary>
    /// Time window of a homework task; dates are unix seconds and the end day counts in full.
    /// </summary>
    public static class HomeworkUtils
    {
        private const long SecondsPerDay = 24 * 60 * 60;

        public static bool IsExpired(TaskDTO task)
            => DateTimeOffset.UtcNow.ToUnixTimeSeconds() >= task.endDate + SecondsPerDay;

        public static bool IsEarlyOrExpired(TaskDTO task)
            => DateTimeOffset.UtcNow.ToUnixTimeSeconds() < task.startDate || IsExpired(task);
    }
}
