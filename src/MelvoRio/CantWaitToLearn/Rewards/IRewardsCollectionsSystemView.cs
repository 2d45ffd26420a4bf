/*
 * Reward collection view: creates reward objects under an optional parent, adds rewards, sends one
 * to a lesson view position, upgrades minor or major presents, and reports whether a present is
 * active.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Exercise;

namespace MelvoRio.CantWaitToLearn.Rewards
{
    public interface IRewardsCollectionsSystemView
    {
        UniTask AddReward(RewardData rewardData, GameObject rewardGO);
        UniTask SentRewardToLessonView(string rewardId, Vector3 target);
        GameObject CreateReward(RewardData rewardData, Transform parent = null);

        UniTask<RewardData> UpgradeMinorPresent();

        UniTask<RewardData> UpgradeMajorPresent();

        bool PresentActive { get; }
        bool HasPresent();
    }
}
