/*
 * ScriptableObject base whose subclasses expose the exercise config they hold.
 */
using UnityEngine;

namespace MelvoRio.CantWaitToLearn.Exercise.Model
{
    public abstract class BaseExerciseContentConfig : ScriptableObject
    {
        public abstract BaseExerciseConfig ContentConfig { get; }
    }
}
