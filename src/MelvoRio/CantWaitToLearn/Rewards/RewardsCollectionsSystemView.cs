/*
 * Animates rewards around a collection transform: AddReward moves a reward object into it,
 * SentRewardToLessonView flies a new one out to a world target, and CreateReward builds the image
 * objects both use. Rewards and presents are drawn from rewardProvider.
 */
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.Helper;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Rewards
{
    /// <summary>
    /// The collection of won rewards: fruits join it, fly from it to the lesson map, and upgrade presents come from it.
    /// </summary>
    public class RewardsCollectionsSystemView : MonoBehaviour, IRewardsCollectionsSystemView
    {
        [Inject] private RewardProvider rewardProvider;
        [SerializeField] private Transform collection;

        public bool PresentActive { get; private set; }
        public bool HasPresent() => PresentActive;

        public async UniTask AddReward(RewardData rewardData, GameObject rewardGO)
        {
            // World position is kept while reparenting, so the tween starts where the reward was
            // and ends at the collection's centre.
            rewardGO.transform.SetParent(collection, true);
            await rewardGO.transform.DOLocalMove(Vector3.zero, 0.5f).ToUniTask();
        }

        public async UniTask SentRewardToLessonView(string rewardId, Vector3 target)
        {
            // The reward is made under this view, then moved in world space and destroyed once it
            // arrives.
            var reward = CreateReward(await rewardProvider.GetRandomEntry(rewardId), transform);
            await reward.transform.DOMove(target, 0.6f).ToUniTask();
            Destroy(reward);
        }

        public GameObject CreateReward(RewardData rewardData, Transform parent = null)
        {
            // Null data gives an object named reward with no sprite, and with no parent given it
            // is placed in the collection.
            var reward = new GameObject(rewardData?.rewardId ?? "reward");
            reward.AddComponent<Image>().sprite = rewardData?.rewardImage;
            reward.transform.SetParent(parent != null ? parent : collection, false);
            return reward;
        }

        public UniTask<RewardData> UpgradeMinorPresent() => rewardProvider.GetRandomEntry();
        public UniTask<RewardData> UpgradeMajorPresent() => rewardProvider.GetRandomEntry();
    }
}
