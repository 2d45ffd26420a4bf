/*
 * Caches one programme progress provider per programme id and routes per-user reads, writes and
 * removals through it. A provider is created by the DI container, with the programme passed as an
 * extra argument, and is stored before it is loaded. Later calls for the same id return the stored
 * instance without loading it again. Initialize and Reset empty the cache, so the next request
 * creates and loads a fresh provider.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.User.Models;
using Zenject;

namespace MelvoRio.CantWaitToLearn.User.Providers
{
    /// <summary>
    /// Hands out one progress provider per programme, loaded on first use and kept until Reset.
    /// </summary>
    public class ProgressProvider
    {
        [Inject] private readonly DiContainer container;
        [Inject] private readonly ProgrammeLibrary programmeLibrary;

        /// <summary>
        /// Keyed by Programme.Id, so two Programme objects with the same id share one provider.
        /// </summary>
        private readonly Dictionary<string, IProgrammeProgressProvider> providersByProgrammeId = new Dictionary<string, IProgrammeProgressProvider>();

        /// <summary>
        /// Drops the loaded providers, so the next request reads the stored progress again.
        /// </summary>
        public UniTask Initialize()
        {
            providersByProgrammeId.Clear();
            return UniTask.CompletedTask;
        }

        public UniTask Reset() => Initialize();

        public UniTask<IProgrammeProgressProvider> GetProgressForCurrentProgramme() => GetProgressForProgramme(programmeLibrary.CurrentProgramme);

        public async UniTask<IProgrammeProgressProvider> GetProgressForProgramme(Programme.Model.Programme programme)
        {
            // A null programme throws NullReferenceException here, when Id is read.
            if (providersByProgrammeId.TryGetValue(programme.Id, out var provider)) return provider;

            // Kept before loading, so a second request during the load gets the same provider.
            provider = container.Instantiate<LocalProgrammeProgressProvider>(new object[] { programme });
            providersByProgrammeId[programme.Id] = provider;
            await provider.Load();
            return provider;
        }

        public async UniTask<UserProgressData> GetUserProgressForProgramme(string programmeId, Guid userGuid)
        {
            var programme = programmeLibrary.GetProgrammeById(programmeId);
            return await (await GetProgressForProgramme(programme)).GetProgressForUser(userGuid);
        }

        public async UniTask SetUserProgressForProgramme(string programmeId, Guid userGuid, UserProgressData userProgressData, bool save)
        {
            var programmeProgress = await GetProgressForProgramme(programmeLibrary.GetProgrammeById(programmeId));
            await programmeProgress.SetProgressForUser(userGuid, userProgressData);
            // With save false, the change stays only in the cached provider until a later Save on
            // it, such as the one RemoveAllProgressForUser makes for every programme.
            if (save) await programmeProgress.Save();
        }

        public async UniTask RemoveAllProgressForUser(Guid userGuid)
        {
            // Programmes are handled one after another. Each is loaded if it is not cached yet,
            // and each is saved at once, whether or not the user had progress there.
            foreach (var programme in programmeLibrary.Programmes)
            {
                var programmeProgress = await GetProgressForProgramme(programme);
                await programmeProgress.RemoveProgressForUser(userGuid);
                await programmeProgress.Save();
            }
        }
    }
}
