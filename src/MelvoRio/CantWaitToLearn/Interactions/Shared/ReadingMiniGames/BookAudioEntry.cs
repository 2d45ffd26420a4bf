using System.Collections.Generic;
using MelvoRio.CantWaitToLearn.Content;

namespace MelvoRio.CantWaitToLearn.Interactions.Shared.ReadingMiniGames
{
    /// <summary>
    /// A book's recorded reading of a page or its cover.
    /// </summary>
    public class BookAudioEntry : IPlayableEntry
    {
        public AudioReference AudioReference { get; set; }
        public string ContentLibraryId => "content";
        public string Subtitles => null;
        public IEnumerable<AudioReference> AudioReferences => AudioReference != null ? new[] { AudioReference } : new AudioReference[0];
    }
}
