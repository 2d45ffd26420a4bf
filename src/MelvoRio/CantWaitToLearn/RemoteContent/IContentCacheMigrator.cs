/*
 * Runs content cache migrations, including the move to chunk manifests for one programme or many,
 * as standard Tasks.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelvoRio.CantWaitToLearn.RemoteContent
{
    public interface IContentCacheMigrator
    {
        Task ExecuteMigrations();
        Task ExecuteMigrateToChunksManifests(Programme.Model.Programme programme);
        Task ExecuteMigrateToChunksManifests(IEnumerable<Programme.Model.Programme> programmes);
    }
}
