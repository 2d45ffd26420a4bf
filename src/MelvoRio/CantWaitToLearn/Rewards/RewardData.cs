using UnityEngine;

namespace MelvoRio.CantWaitToLearn.Rewards
{
    /// <summary>A reward loaded for display: its id and images.</summary>
    public class RewardData
    {
        public string rewardId;
        public Sprite rewardImage;
        public Sprite rewardImageUncollected;
        public Sprite rewardImageCollected;

        public string InternalId => rewardId;
    }
}
