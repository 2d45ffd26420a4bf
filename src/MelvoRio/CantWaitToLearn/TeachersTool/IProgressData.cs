/*
 * Reads a programme's progress records and posts one record; both teacher-tool repository
 * interfaces inherit it.
 */
using System.Collections.Generic;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;

namespace MelvoRio.CantWaitToLearn.TeachersTool
{
    public interface IProgressData
    {
        IEnumerable<ProgressDataDTO> GetProgrammeProgress(string programmeId);
        void PostProgress(ProgressDTO progress);
    }
}
