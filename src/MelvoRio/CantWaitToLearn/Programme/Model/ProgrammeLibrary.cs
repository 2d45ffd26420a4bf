/*
 * Holds the registered programmes and which one is current. Programmes are appended with
 * AddProgrammes and looked up by Id or Label, each lookup returning the first match or null.
 * Duplicates are kept, so a repeated Id resolves to its earliest entry. The current programme
 * changes only through SetCurrentProgramme, which also accepts null.
 */
using System.Collections.Generic;
using System.Linq;

namespace MelvoRio.CantWaitToLearn.Programme.Model
{
    public class ProgrammeLibrary
    {
        /// <summary>
        /// All registered programmes
        /// </summary>
        public List<Programme> Programmes { get; private set; } = new List<Programme>();
        
        private Programme currentProgramme;
        
        public IEnumerable<string> ProgrammeIds => Programmes.Select(p => p.Id);
        public IEnumerable<string> ProgrammeLabels => Programmes.Select(p => p.Label);

        public Programme CurrentProgramme
        {
            get { return currentProgramme; }
            private set { currentProgramme = value; }
        }

        /// <summary>
        /// True only when two or more programmes are registered.
        /// </summary>
        public bool HasMultipleProgrammesAvailable => Programmes.Count > 1;
        public bool HasCurrentProgramme => CurrentProgramme != null;

        public void SetCurrentProgramme(Programme programme)
        {
            CurrentProgramme = programme;
        }

        public Programme GetProgrammeById(string id)
        {
            return Programmes.FirstOrDefault(p => p.Id == id);
        }

        public Programme GetProgrammeByLabel(string label)
        {
            return Programmes.FirstOrDefault(p => p.Label == label);
        }

        /// <summary>
        /// params accepts none, one or many programmes; a null array passed directly makes AddRange
        /// throw.
        /// </summary>
        public void AddProgrammes(params Programme[] programmeConfigs)
        {
            Programmes.AddRange(programmeConfigs);
        }

        /// <summary>
        /// Clearing leaves CurrentProgramme untouched, so it may still refer to a programme no
        /// longer listed.
        /// </summary>
        public void ClearProgrammes()
        {
            Programmes.Clear();
        }

    }
}
