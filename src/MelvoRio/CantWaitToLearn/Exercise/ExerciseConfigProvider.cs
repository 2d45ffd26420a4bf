/*
 * Loads exercise configs from the persistent content service and caches them by id until Reset
 * clears the cache. Interaction configs are read fresh on every call, in the type the caller asks
 * for.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.Content;
using MelvoRio.CantWaitToLearn.Exercise.Model;
using MelvoRio.CantWaitToLearn.Programme.Provider;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Exercise
{
    /// <summary>
    /// The exercise and interaction configs of the current programme: "content/exercises/&lt;id&gt;.json"
    /// (an ordered exercise) and "content/interactions/&lt;id&gt;.json" (the data of the interaction's type).
    /// </summary>
    public class ExerciseConfigProvider : IProgrammeResettableProvider
    {
        [Inject] private readonly PersistentContentService contentService;

        private readonly Dictionary<string, BaseExerciseConfig> exercises = new Dictionary<string, BaseExerciseConfig>();

        /// <summary>Null for an unknown id.</summary>
        public BaseExerciseConfig GetExerciseConfig(string exerciseId)
        {
            // Only configs that loaded are cached, so a missing file is looked up again on the
            // next call rather than remembered as null.
            if (!exercises.TryGetValue(exerciseId, out var config))
            {
                config = contentService.LoadJson<OrderedExerciseConfig>("content", $"exercises/{exerciseId}.json");
                if (config != null) exercises[exerciseId] = config;
            }
            return config;
        }

        public T GetInteractionConfig<T>(string interactionId)
        {
            // No caching here: each call reads and parses the JSON again.
            return contentService.LoadJson<T>("content", $"interactions/{interactionId}.json");
        }

        public UniTask Reset()
        {
            exercises.Clear();
            return UniTask.CompletedTask;
        }
    }
}
