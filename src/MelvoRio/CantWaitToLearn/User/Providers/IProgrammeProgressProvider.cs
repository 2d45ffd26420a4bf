/*
 * Per-user progress keyed by player guid, with Save storing the whole set. In
 * LocalProgrammeProgressProvider, reading progress for an unknown user creates an empty entry, and
 * SetUserGrade saves before it announces the change. The grade id is derived there from the stored
 * grade index.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.User.Models;

namespace MelvoRio.CantWaitToLearn.User.Providers
{
    /// <summary>
    /// The progress of every user in one programme; Load must complete before the other calls.
    /// </summary>
    public interface IProgrammeProgressProvider
    {
        Programme.Model.Programme Programme { get; }
        UniTask Load();
        UniTask Save();
        UniTask EnsureProgressForUser(Guid userGuid);
        UniTask<bool> HasProgressForUser(Guid userGuid);
        UniTask RemoveProgressForUser(Guid userGuid);
        UniTask<UserProgressData> GetProgressForUser(Guid userGuid);
        UniTask SetProgressForUser(Guid userGuid, UserProgressData userProgressData);
        UniTask<Dictionary<Guid, UserProgressData>> GetProgressForAllUsers();
        UniTask SetUserGrade(Guid userGuid, int grade);
        UniTask<string> GetCurrentUserGradeId(Guid userGuid);
        UniTask<int> GetCurrentUserGradeIndex(Guid userGuid);
    }
}
