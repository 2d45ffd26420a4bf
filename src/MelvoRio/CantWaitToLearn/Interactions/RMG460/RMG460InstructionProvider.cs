/*
 * Supplies this minigame's instructions as a single introduction entry, whatever firstTime is. The
 * as cast puts null in the list if the entry is not an InstructionEntry.
 */
using System.Collections.Generic;
using MelvoRio.CantWaitToLearn.Sequences;

namespace MelvoRio.CantWaitToLearn.Interactions.RMG460
{
    public class RMG460InstructionProvider : MathInstructionProvider
    {
        public override List<IPlayableEntry> GetInstructionEntries(bool firstTime)
        {
            return new List<IPlayableEntry>()
            {
                (entryProvider.GetEntry(EntryDataProvider.EntryType.InstructionEntry, MinigameInstructionHelper.RMG460_Introduction) as InstructionEntry),
            };
        }
    }
}
