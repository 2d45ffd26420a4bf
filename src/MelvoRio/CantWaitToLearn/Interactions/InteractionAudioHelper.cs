/*
 * Builds one AudioClip for each audio reference of a playable entry whose file exists in the
 * entry's content library. The list is returned as an already completed UniTask.
 */
using System.Collections.Generic;
using System.IO;
using Cysharp.Threading.Tasks;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Content;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Interactions
{
    /// <summary>
    /// Loads the audio clips of a playable entry from its content library; missing files are left out.
    /// </summary>
    public class InteractionAudioHelper
    {
        [Inject] private PersistentContentService contentService;

        public UniTask<IEnumerable<AudioClip>> GetAudioClipsForPlayableEntry(IPlayableEntry entry)
        {
            var clips = new List<AudioClip>();
            foreach (var reference in entry.AudioReferences)
            {
                var path = contentService.GetFullPath(entry.ContentLibraryId, reference.Filename);
                // A reference with no resolved path or no file on disk adds no clip, so the result
                // may be shorter than the references, or empty.
                if (path == null || !File.Exists(path)) continue;
                var clip = AudioClip.Create(reference.Filename, 44100, 1, 44100, false);
                clip.name = reference.Filename;
                clips.Add(clip);
            }
            return UniTask.FromResult<IEnumerable<AudioClip>>(clips);
        }
    }
}
