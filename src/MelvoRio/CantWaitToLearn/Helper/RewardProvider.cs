/*
 * Loads the reward list from the content JSON and turns a chosen reward into RewardData holding
 * three sprites made by the base ImageProvider. Regular and assessment rewards keep their textures
 * under separate keys. That lets ClearUnmanagedAssessmentTextures free the assessment textures
 * while the regular ones stay; Reset clears both keys and the list.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.Exercise.Model;
using MelvoRio.CantWaitToLearn.Programme.Provider;
using MelvoRio.CantWaitToLearn.Rewards;

namespace MelvoRio.CantWaitToLearn.Helper
{
    /// <summary>The rewards (fruits) of the current programme ("content/imagecollection/rewardscollection.json").</summary>
    public class RewardProvider : ImageProvider, IProgrammeResettableProvider
    {
        private const string Path = "imagecollection/rewardscollection.json";
        private const string TextureKey = "rewards";
        private const string AssessmentTextureKey = "rewards_assessment";

        /// <summary>
        /// One shared generator; each pick is uniform over the loaded list.
        /// </summary>
        private readonly System.Random random = new System.Random();

        public List<RewardEntry> RewardEntryCollection { get; private set; } = new List<RewardEntry>();

        public void LoadEntryCollection()
        {
            // A null load result becomes an empty list, so GetRandomFruit then returns null.
            RewardEntryCollection = contentService.LoadJson<List<RewardEntry>>("content", Path) ?? new List<RewardEntry>();
        }

        /// <summary>A random reward entry; null when there are none.</summary>
        public RewardEntry GetRandomFruit() =>
            RewardEntryCollection.Count == 0 ? null : RewardEntryCollection[random.Next(RewardEntryCollection.Count)];

        public UniTask<RewardData> GetRandomEntry() => LoadReward(GetRandomFruit(), TextureKey);

        /// <summary>The reward with the given id (an assessment's reward), else a random one.</summary>
        public UniTask<RewardData> GetRandomEntry(string rewardId) =>
            LoadReward(RewardEntryCollection.FirstOrDefault(r => r.RewardId == rewardId) ?? GetRandomFruit(), AssessmentTextureKey);

        /// <summary>
        /// Frees only the textures made by the id-based overload; those from GetRandomEntry() stay.
        /// </summary>
        public void ClearUnmanagedAssessmentTextures() => ClearUnmanagedTextures(AssessmentTextureKey);

        public UniTask Reset()
        {
            ClearUnmanagedTextures();
            RewardEntryCollection = new List<RewardEntry>();
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// A null entry (no rewards loaded) gives null. Otherwise the three images load one after
        /// another, and a missing file leaves only that sprite null.
        /// </summary>
        private async UniTask<RewardData> LoadReward(RewardEntry entry, string key)
        {
            if (entry == null) return null;
            return new RewardData
            {
                rewardId = entry.RewardId,
                rewardImage = await GetSprite(entry.ImageReference?.Filename, key),
                rewardImageUncollected = await GetSprite(entry.ImageReferenceUncollected?.Filename, key),
                rewardImageCollected = await GetSprite(entry.ImageReferenceCollected?.Filename, key),
            };
        }
    }
}
