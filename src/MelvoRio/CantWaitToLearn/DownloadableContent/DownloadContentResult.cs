using System.Collections.Generic;

namespace MelvoRio.CantWaitToLearn.DownloadableContent
{
    /// <summary>
    /// Outcome of a download flow; DownloadedProgrammes is an empty list unless the second
    /// constructor supplies one.
    /// </summary>
    public class DownloadContentResult
    {
        public ResultState State { get; }
        public IEnumerable<Programme.Model.Programme> DownloadedProgrammes { get; } = new List<Programme.Model.Programme>();

        public DownloadContentResult(ResultState state)
        {
            State = state;
        }

        public DownloadContentResult(ResultState state, IEnumerable<Programme.Model.Programme> downloadedProgrammes)
        {
            State = state;
            DownloadedProgrammes = downloadedProgrammes;
        }

        public enum ResultState
        {
            CancelledByUser,
            Aborted,
            Failed,
            DownloadFinished
        }
    }
}
