/*
 * Holds the outcome of a content removal flow: its final state and the programmes removed. When
 * the one-argument constructor is used, RemovedProgrammes stays an empty list.
 */
using System.Collections.Generic;

namespace MelvoRio.CantWaitToLearn.RemoveContent {
    public class RemoveContentResult {
        public ResultState State { get; }
        public IEnumerable<Programme.Model.Programme> RemovedProgrammes { get; } = new List<Programme.Model.Programme>();
        
        public RemoveContentResult(ResultState result) {
            State = result;
        }
        
        public RemoveContentResult(ResultState result, IEnumerable<Programme.Model.Programme> removedProgrammes) {
            State = result;
            RemovedProgrammes = removedProgrammes;
        }
        
        /// <summary>
        /// RemovalFinished is the only success state.
        /// </summary>
        public enum ResultState {
            CancelledByUser,
            Aborted,
            Failed,
            RemovalFinished
        }
    }
}
