/*
 * A playable entry that holds one audio reference and its subtitles, taken from the content
 * library.
 */
using System;
using System.Collections.Generic;
using MelvoRio.CantWaitToLearn.Content;

namespace MelvoRio.CantWaitToLearn.Interactions
{
    /// <summary>
    /// A character's single spoken audio file.
    /// </summary>
    [Serializable]
    public class CharacterEntry : IPlayableEntry
    {
        public AudioReference AudioReference { get; set; }
        public string Subtitles { get; set; }
        public string ContentLibraryId => "content";
        /// <summary>
        /// Yields a one-item sequence, or an empty one when no audio is set.
        /// </summary>
        public IEnumerable<AudioReference> AudioReferences => AudioReference != null ? new[] { AudioReference } : new AudioReference[0];
    }
}
