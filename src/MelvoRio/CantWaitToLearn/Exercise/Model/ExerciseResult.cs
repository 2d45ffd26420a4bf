/*
 * Outcome of an exercise as two separate states, one for completion and one for success.
 */
namespace MelvoRio.CantWaitToLearn.Exercise.Model
{
    public class ExerciseResult
    {
        public enum CompletionState
        {
            /// <summary>
            /// Numbering starts at 1, so Complete is 2, and an unset CompletionStatus is 0, which
            /// matches no member.
            /// </summary>
            Incomplete = 1,
            Complete
        }

        public enum SuccessState
        {
            Unknown,
            Failed,
            Passed
        }

        public ExerciseResult.CompletionState CompletionStatus { get; set; }

        public ExerciseResult.SuccessState SuccessStatus { get; set; }
    }
}
