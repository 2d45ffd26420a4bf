/*
 * Practice-mode config that maps an interaction position to a video interaction for each
 * competency.
 */
using MelvoRio.CantWaitToLearn.Content;

namespace MelvoRio.CantWaitToLearn.Exercise.Model
{
    public class PracticeModeExerciseConfig : OrderedExerciseConfig
    {
        public int numberOfCompetencies;
        public InteractionReference[] VideosInteractions;
        public int interactionPerCompetencies = 3;

        /// <summary>
        /// Divides i by interactionPerCompetencies and truncates the result. With 3, positions 0 to
        /// 2 map to entry 0 and positions 3 to 5 map to entry 1.
        /// </summary>
        public bool HaveVideoInteraction(float i)
        {
            float formul = i / interactionPerCompetencies;

            return VideosInteractions[(int) formul] != null;
        }

        /// <summary>
        /// Uses the same index mapping and returns that entry's InteractionId.
        /// </summary>
        public string GiveVideoInteraction(float i)
        {
            float formul = i / interactionPerCompetencies;

            return VideosInteractions[(int) formul].InteractionId;
        }
    }
}
