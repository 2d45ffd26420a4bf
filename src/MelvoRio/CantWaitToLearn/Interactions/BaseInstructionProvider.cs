using System.Collections.Generic;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Interactions
{
    /// <summary>
    /// Gives the spoken instructions of an interaction; the base gives none.
    /// </summary>
    public class BaseInstructionProvider
    {
        [Inject] protected EntryDataProvider entryProvider;

        public virtual List<IPlayableEntry> GetInstructionEntries(bool firstTime)
        {
            return new List<IPlayableEntry>();
        }
    }
}
