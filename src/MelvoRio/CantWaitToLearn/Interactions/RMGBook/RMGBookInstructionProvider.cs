/*
 * Supplies the book interaction's instruction as a list holding the one entry whose id is
 * injected, looked up through the inherited entryProvider whatever firstTime is; the as-cast
 * leaves null if the entry is another type.
 */
using UnityEngine;
using Zenject;
using MelvoRio.CantWaitToLearn.Entry;
using System.Collections.Generic;
using MelvoRio.CantWaitToLearn.Interactions.Shared.InstructionEntry;
using MelvoRio.CantWaitToLearn.Materials;
using MelvoRio.CantWaitToLearn.Interactions.Math;

namespace MelvoRio.CantWaitToLearn.Interactions.RMGBook
{
    public class RMGBookInstructionProvider : MathInstructionProvider
	{
		[Inject] private readonly string instructionEntryId;
        
		public override List<IPlayableEntry> GetInstructionEntries(bool firstTime)
		{
			return new List<IPlayableEntry>
			{
				entryProvider.GetEntry(EntryDataProvider.EntryType.InstructionEntry, instructionEntryId) as InstructionEntry
            };
		}
	}
}
