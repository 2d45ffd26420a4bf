using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using MelvoRio.CantWaitToLearn.Content;

namespace MelvoRio.CantWaitToLearn.RemoteContent
{
    /// <summary>
    /// Brings the content cache to the layout the chunked manifests use: the cache folder and a
    /// content folder per programme (LoadProgrammeContent lists it).
    /// </summary>
    public class ContentCacheMigrator : IContentCacheMigrator
    {
        public Task ExecuteMigrations()
        {
            Directory.CreateDirectory(PersistentContentService.CachePath);
            return Task.CompletedTask;
        }

        public Task ExecuteMigrateToChunksManifests(MelvoRio.CantWaitToLearn.Programme.Model.Programme programme)
        {
            if (programme != null) Directory.CreateDirectory(RemoteContentService.GetContentExtractedPath(programme));
            return Task.CompletedTask;
        }

        public async Task ExecuteMigrateToChunksManifests(IEnumerable<MelvoRio.CantWaitToLearn.Programme.Model.Programme> programmes)
        {
            foreach (var programme in programmes) await ExecuteMigrateToChunksManifests(programme);
        }
    }
}
