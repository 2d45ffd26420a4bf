/*
 * Maps image ids to content image files for one collection. LoadEntryCollection reads the
 * collection's JSON list from the "content" library, and TryGetItemImage finds an id and has the
 * base ImageProvider turn its file into a sprite. Reset drops the list and destroys the textures
 * this provider made. Each subclass only supplies its JSON path.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Content;
using MelvoRio.CantWaitToLearn.Helper;
using MelvoRio.CantWaitToLearn.Programme.Provider;

namespace MelvoRio.CantWaitToLearn.Gameworld
{
    /// <summary>An image of a content image collection ("content/imagecollection/*.json").</summary>
    public class ImageEntry
    {
        public string Id { get; set; }
        public ImageReference ImageReference { get; set; }
    }

    /// <summary>The images of one collection of the current programme's content, by id.</summary>
    public abstract class ImageCollectionProvider : ImageProvider, IProgrammeResettableProvider
    {
        protected abstract string Path { get; }

        protected List<ImageEntry> EntryCollection { get; private set; } = new List<ImageEntry>();

        public void LoadEntryCollection()
        {
            // A null load result becomes an empty list, so later lookups return null instead of
            // failing.
            EntryCollection = contentService.LoadJson<List<ImageEntry>>("content", Path) ?? new List<ImageEntry>();
        }

        /// <summary>Null for an unknown id or a missing file.</summary>
        public UniTask<Sprite> TryGetItemImage(string id)
        {
            var entry = EntryCollection.FirstOrDefault(e => e.Id == id);
            // Textures are grouped under the concrete class name, e.g. "CharactersImageProvider",
            // so each subclass's textures form their own group.
            return entry == null ? UniTask.FromResult<Sprite>(null) : GetSprite(entry.ImageReference?.Filename, GetType().Name);
        }

        public UniTask<Sprite> GetItemImage(string id) => TryGetItemImage(id);

        public UniTask Reset()
        {
            ClearUnmanagedTextures();
            EntryCollection = new List<ImageEntry>();
            return UniTask.CompletedTask;
        }
    }
}
