using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using MelvoRio.CantWaitToLearn.Content;
using MelvoRio.CantWaitToLearn.Programme.Provider;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Overworld
{
    /// <summary>The overworld settings of the current programme ("content/overworldconfig.json"), read once.</summary>
    public class OverworldConfigProvider : IProgrammeResettableProvider
    {
        [Inject] private readonly PersistentContentService contentService;

        private JObject config;

        /// <summary>An empty object when the content has none.</summary>
        public JObject GetConfig()
        {
            return config ??= contentService.LoadJson<JObject>("content", "overworldconfig.json") ?? new JObject();
        }

        public UniTask Reset()
        {
            config = null;
            return UniTask.CompletedTask;
        }
    }
}
