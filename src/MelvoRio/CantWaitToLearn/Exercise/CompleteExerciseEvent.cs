using Syvovo.Events;

namespace MelvoRio.CantWaitToLearn.Exercise
{
    /// <summary>
    /// Asks the running exercise to finish as passed with the given number of mistakes (debug).
    /// </summary>
    public class CompleteExerciseEvent : AbstractEvent
    {
        public int MistakesMade { get; }

        public CompleteExerciseEvent(int mistakesMade)
        {
            MistakesMade = mistakesMade;
        }
    }
}
