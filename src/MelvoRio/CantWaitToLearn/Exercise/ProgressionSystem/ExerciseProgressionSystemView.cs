/*
 * Draws progress as the fill amount of an image, and the fruit at stake as images created under a
 * holder. Reset empties both and chooses whether the fruit row shows. SetReward adds one image per
 * reward in order, and RemoveOneFruit shrinks and destroys the last one added. The Rewards list
 * mirrors what is on screen.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Rewards;

namespace MelvoRio.CantWaitToLearn.Exercise.ProgressionSystem
{
    /// <summary>
    /// The exercise's progress bar with the fruit rewards at stake.
    /// </summary>
    public class ExerciseProgressionSystemView : MonoBehaviour
    {
        public enum RewardState
        {
            Default,
            Hidden,
        }

        [SerializeField] private Image fillImage;
        [SerializeField] private Image rewardImage;
        [SerializeField] private Transform rewardsHolder;

        public List<GameObject> Rewards { get; } = new List<GameObject>();
        public float Percentage { get; private set; }

        public UniTask SetPercentageAnimated(float percentage)
        {
            Percentage = percentage;
            // Image.fillAmount is clamped to 0–1, so the percentage is a fraction, e.g. 0.5 for
            // half; Percentage keeps the value as passed.
            fillImage.fillAmount = percentage;
            return UniTask.Delay(500);
        }

        public void SetRewardImage(RewardState state)
        {
            rewardImage.gameObject.SetActive(state == RewardState.Default);
        }

        public void Reset(bool showRewards)
        {
            gameObject.SetActive(true);
            Percentage = 0;
            fillImage.fillAmount = 0;
            Rewards.ForEach(Destroy);
            Rewards.Clear();
            rewardsHolder.gameObject.SetActive(showRewards);
        }

        public void SetReward(List<RewardData> rewards)
        {
            foreach (var reward in rewards)
            {
                var fruit = new GameObject(reward.rewardId);
                fruit.AddComponent<Image>().sprite = reward.rewardImage;
                fruit.transform.SetParent(rewardsHolder, false);
                Rewards.Add(fruit);
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public async UniTask RemoveOneFruit()
        {
            // With no fruit left this returns and does nothing.
            if (Rewards.Count == 0) return;
            var fruit = Rewards[Rewards.Count - 1];
            Rewards.RemoveAt(Rewards.Count - 1);
            await fruit.transform.DOScale(0f, 0.3f).ToUniTask();
            Destroy(fruit);
        }
    }
}
