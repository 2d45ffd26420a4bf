/*
 * Exercise config holding an ordered array of interaction references, with a type that is always
 * OrderedExercise.
 */
using System;
using MelvoRio.CantWaitToLearn.Content;

namespace MelvoRio.CantWaitToLearn.Exercise.Model
{
    [Serializable]
    public class OrderedExerciseConfig : BaseExerciseConfig
    {
        public InteractionReference[] Interactions;
        
        public override ExerciseType ExerciseType => ExerciseType.OrderedExercise;
    }
}
