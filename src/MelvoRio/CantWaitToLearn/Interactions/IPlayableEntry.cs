/*
 * Playable content entry: a content library id, subtitle text and its audio references.
 */
using System.Collections.Generic;
using MelvoRio.CantWaitToLearn.Content;

namespace MelvoRio.CantWaitToLearn.Interactions
{
    public interface IPlayableEntry
    {
        string ContentLibraryId { get; }
        string Subtitles { get; }
        IEnumerable<AudioReference> AudioReferences { get; }
    }
}
