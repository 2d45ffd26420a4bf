/*
 * Finds an instruction or number entry by id. Each type's JSON list is loaded from the content
 * library on its first request and then cached per type.
 */
using System.Collections.Generic;
using MelvoRio.CantWaitToLearn.Content;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Interactions
{
    /// <summary>
    /// Looks up the spoken entries of the content library by type and id; null when there is none.
    /// </summary>
    public class EntryDataProvider
    {
        public enum EntryType
        {
            InstructionEntry,
            NumberEntry,
        }

        [Inject] private PersistentContentService contentService;

        private readonly Dictionary<EntryType, List<InstructionEntry>> collections = new Dictionary<EntryType, List<InstructionEntry>>();

        public IPlayableEntry GetEntry(EntryType type, string id)
        {
            // A list stored as null is loaded again on the next call.
            if (!collections.TryGetValue(type, out var entries) || entries == null)
            {
                var path = type == EntryType.NumberEntry ? "entrycollection/numberentries.json" : "entrycollection/instructionentries.json";
                entries = collections[type] = contentService.LoadJson<List<InstructionEntry>>("content", path);
            }
            // Returns null when the list couldn't be loaded or when no entry has the id.
            return entries?.Find(e => e.EntryId == id);
        }
    }
}
