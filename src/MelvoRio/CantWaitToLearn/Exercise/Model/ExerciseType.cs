/*
 * Exercise kinds; OrderedExercise is the only member.
 */
namespace MelvoRio.CantWaitToLearn.Exercise.Model
{
    public enum ExerciseType
    {
        OrderedExercise,
    }

}
