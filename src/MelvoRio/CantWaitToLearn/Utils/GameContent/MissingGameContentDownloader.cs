/*
 * Works out, for one player and every programme in the library, the single grade they will play,
 * and asks the remote content service whether that grade's content still needs downloading.
 * Everything missing is gathered into one map and handed to a single pre-selected download run.
 * Services are resolved from the container at call time, not in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALVERIX.Utils;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.DownloadableContent;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.RemoteContent;
using MelvoRio.CantWaitToLearn.User.Controllers;
using MelvoRio.CantWaitToLearn.User.Providers;
using UnityEngine;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Utils.GameContent
{
    /// <summary>
    /// Before a server account is used on this device, downloads the content of the grade the
    /// account plays in each programme (its saved grade, else its enrolment's starting grade,
    /// else grade 1) where that content is missing.
    /// </summary>
    public class MissingGameContentDownloader
    {
        private readonly DiContainer diContainer;
        private readonly NotificationDialog notification;

        public MissingGameContentDownloader(DiContainer diContainer, NotificationDialog notification)
        {
            this.diContainer = diContainer;
            this.notification = notification;
        }

        /// <summary>
        /// True when nothing was missing or every missing grade downloaded.
        /// </summary>
        public async UniTask<bool> DownloadMissingGrades(Guid playerGuid)
        {
            var remoteRepository = diContainer.Resolve<IRemoteRepository>();
            var remoteContentService = diContainer.Resolve<IRemoteContentService>();
            var programmes = diContainer.Resolve<ProgrammeLibrary>().Programmes;

            var profile = await remoteRepository.GetUserProfile(playerGuid);
            // Enrolments arrive as JSON text on the remote profile; the ?. reads below also cope
            // with a null list or a null profile.
            JsonUtils.TryFromJson(profile?.enrollments, out List<ProgrammeEnrollment> enrollments);

            var missing = new Dictionary<Programme.Model.Programme, List<string>>();
            foreach (var programme in programmes)
            {
                var progress = await remoteRepository.GetUserProgress(playerGuid, programme);
                // Grade choice, for example: a saved grade of 0 with an enrolment starting at
                // grade 3 gives 3. With no enrolment, a profile whose starting programme is this
                // one gives its starting grade. With none of these, 0 becomes grade 1 through
                // Math.Max.
                var grade = progress?.PlayerGrade ?? 0;
                if (grade <= 0) grade = enrollments?.FirstOrDefault(e => e.ProgrammeId == programme.Id)?.StartingGrade ?? 0;
                if (grade <= 0 && profile?.StartingProgramme == programme.Id) grade = profile.StartingGrade;
                var gradeId = Grade.IdFromNumber(Math.Max(1, grade));
                if (remoteContentService.GradeNeedsDownload(programme, gradeId))
                {
                    missing[programme] = new List<string> { gradeId };
                }
            }
            if (missing.Count == 0) return true;

            var result = await diContainer.Resolve<LaunchDownloadableContentCommand.Factory>().Create()
                .ExecutePreSelectedDownload(false, missing);
            // Any other result state counts as a failure.
            if (result.State == DownloadContentResult.ResultState.DownloadFinished) return true;

            Debug.LogWarning($"[{GetType().Name}] Missing grades of {playerGuid} were not downloaded: {result.State}");
            // Without a dialog, only the warning is logged before false is returned.
            if (notification != null)
            {
                notification.Show("generic-error-title", "generic-error-message");
            }
            return false;
        }
    }
}
