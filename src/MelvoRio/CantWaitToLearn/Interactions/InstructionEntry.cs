using System;
using System.Collections.Generic;
using MelvoRio.CantWaitToLearn.Content;

namespace MelvoRio.CantWaitToLearn.Interactions
{
    /// <summary>
    /// A spoken line of the content library, with its subtitles and audio files.
    /// </summary>
    [Serializable]
    public class InstructionEntry : IPlayableEntry
    {
        public string EntryId { get; set; }
        public string Subtitles { get; set; }
        public List<AudioReference> Audio { get; set; } = new List<AudioReference>();
        public string ContentLibraryId => "content";
        public IEnumerable<AudioReference> AudioReferences => Audio;
    }
}
