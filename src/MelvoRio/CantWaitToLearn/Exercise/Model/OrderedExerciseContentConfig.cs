/*
 * Asset that can be created from the editor menu and wraps an OrderedExerciseConfig, exposed
 * through ContentConfig as the base config type.
 */
using UnityEngine;

namespace MelvoRio.CantWaitToLearn.Exercise.Model
{
    [CreateAssetMenu(
        fileName = "OrderedExerciseConfig",
        menuName = "Streetwise/Create Ordered Exercise Content Config")]
    public class OrderedExerciseContentConfig : BaseExerciseContentConfig
    {
        public OrderedExerciseConfig Config;

        public override BaseExerciseConfig ContentConfig => Config;
    }
}
