/*
 * Ordered exercise config that adds a lives count, which defaults to three.
 */
namespace MelvoRio.CantWaitToLearn.Exercise.Model
{
    public class AssessmentExerciseConfig : OrderedExerciseConfig
    {
        public int Lifes = 3;
    }
}
