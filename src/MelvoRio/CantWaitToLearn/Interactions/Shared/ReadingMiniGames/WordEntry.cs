/*
 * Adapts a WordData into a playable entry whose subtitles are the word's spelling and whose audio
 * is the word's single audio reference.
 */
using System.Collections.Generic;
using MelvoRio.CantWaitToLearn.Content;
using MelvoRio.CantWaitToLearn.Interactions.ReadingContent;

namespace MelvoRio.CantWaitToLearn.Interactions.Shared.ReadingMiniGames
{
    /// <summary>
    /// A word's spoken audio.
    /// </summary>
    public class WordEntry : IPlayableEntry
    {
        private readonly WordData word;

        public WordEntry(WordData word)
        {
            this.word = word;
        }

        public string ContentLibraryId => "content";
        public string Subtitles => word.Spelling;
        /// <summary>
        /// A word without audio yields an empty sequence.
        /// </summary>
        public IEnumerable<AudioReference> AudioReferences => word.Audio != null ? new[] { word.Audio } : new AudioReference[0];
    }
}
