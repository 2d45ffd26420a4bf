/*
 * Drives the fruit reward bar for one exercise: Initialize stores whether the exercise is
 * completed or an assessment plus any preset reward ids, then ResetProgression picks the rewards
 * and hands them to the view. During play, UpdateProgression fills the bar and LoseLife removes a
 * fruit. ShowFruitReward then moves each remaining fruit into the rewards collection. rewardsList
 * is shared between the picking step and that final move, so ResetProgression must have run before
 * ShowFruitReward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Exercise.Model;
using MelvoRio.CantWaitToLearn.Helper;
using MelvoRio.CantWaitToLearn.Rewards;
using MelvoRio.CantWaitToLearn.Score;
using MelvoRio.CantWaitToLearn.User.Services;
using Random = System.Random;

namespace MelvoRio.CantWaitToLearn.Exercise.ProgressionSystem
{
    public class ExerciseProgressionSystemController
    {
        [Zenject.Inject] private ExerciseProgressionSystemView _exerciseProgressionView;
        [Zenject.Inject] RewardProvider rewardProvider;
        [Zenject.Inject] private RewardShowcaseView _rewardShowcaseView;
        [Zenject.Inject] private RewardsCollectionsSystemView _rewardsCollectionsSystemView;
        [Zenject.Inject] private IScoreService scoreService;
        [Zenject.Inject] private IUserService userService;

        private ExerciseType Type { get; set; }
        public bool IsExerciseCompleted { get; set; }
        public bool IsAssessment { get; private set; }
        /// <summary>
        /// Reward ids supplied to Initialize; when null, a single random reward is drawn instead.
        /// </summary>
        private string[] initialRewards;

        public List<RewardData> CurrentReward => rewardsList;

        public string[] CurrentRewardArray =>
            rewardsList.Select(r => r.InternalId).ToArray();

        private List<RewardData> rewardsList = new List<RewardData>();


        /// <summary>
        /// Caps the fraction at 1, e.g. 3 of 4 gives 0.75 and 5 of 4 gives 1.
        /// </summary>
        public async UniTask UpdateProgression(int currentMinigame, int totalMinigames)
        {
            var percentage = Mathf.Min(1, (float)currentMinigame / totalMinigames);
            await _exerciseProgressionView.SetPercentageAnimated(percentage);
        }

        public async UniTask ShowFruitReward()
        {
            if (IsExerciseCompleted)
            {
                return;
            }

            _exerciseProgressionView.SetRewardImage(ExerciseProgressionSystemView.RewardState.Default);

            // Walks backwards so RemoveAt(i) never shifts an index still to be visited; each fruit
            // is paired with rewardsList at the same index.
            for (int i = _exerciseProgressionView.Rewards.Count - 1; i >= 0; i--)
            {
                await _rewardShowcaseView.Show(_exerciseProgressionView.Rewards[i]);
                // Keeps the showcase on screen for 1.5 seconds before hiding it.
                await UniTask.Delay(1500);
                _rewardShowcaseView.Hide();
                await _rewardsCollectionsSystemView.AddReward(rewardsList[i], _exerciseProgressionView.Rewards[i]);
                _exerciseProgressionView.Rewards.RemoveAt(i);
            }
        }

        public async UniTask ResetProgression(int mistakesMade = 0, bool willRewardPlayer = true)
        {
            // Textures are cleared even when no reward follows.
            rewardProvider.ClearUnmanagedTextures();
            if (!willRewardPlayer)
            {
                return;
            }

            // Rewards are only rebuilt for an unfinished exercise or any assessment; the view
            // reset gets the same flag.
            _exerciseProgressionView.Reset(!IsExerciseCompleted || IsAssessment);
            if (!IsExerciseCompleted || IsAssessment)
            {
                // One reward is lost per mistake, e.g. 5 preset ids and 2 mistakes give 3 rewards.
                // If the mistakes exceed the preset count, count is negative and no rewards are
                // added.
                var count = initialRewards != null ? initialRewards.Length - mistakesMade : 1;
                rewardsList = new List<RewardData>();
                for (int i = 0; i < count; i++)
                {
                    RewardData currentReward;
                    if (initialRewards != null)
                    {
                        currentReward = await rewardProvider.GetRandomEntry(initialRewards[i]);
                    }
                    else
                    {
                        currentReward = await rewardProvider.GetRandomEntry();
                    }

                    // Re-rolls while the pick duplicates one already in rewardsList and some
                    // queued progression lacks that id. This only applies while fewer progressions
                    // are queued than there are reward entries.
                    while (scoreService.QueuedMinigameProgression.Count <
                           rewardProvider.RewardEntryCollection.Count
                           && (!scoreService.QueuedMinigameProgression.TrueForAll(
                                   s => Array.IndexOf(s.RewardId, currentReward.rewardId) > -1)
                               && !rewardsList.TrueForAll(s => s.rewardId != currentReward.rewardId)))
                    {
                        currentReward = await rewardProvider.GetRandomEntry();
                    }
                    
                    if(currentReward != null)
                        rewardsList.Add(currentReward);
                }

                _exerciseProgressionView.SetReward(rewardsList);
            }
        }

        public void HideProgress()
        {
            _exerciseProgressionView.Hide();
        }

        public async UniTask Initialize(bool isCompleted, bool isAssessment, string[] initialRewards = null,
            int mistakesMade = 0, bool willRewardPlayer = true)
        {
            // The fields are set first because ResetProgression reads them.
            this.initialRewards = initialRewards;
            IsExerciseCompleted = isCompleted;
            IsAssessment = isAssessment;
            await ResetProgression(mistakesMade, willRewardPlayer);
        }

        public async Task LoseLife()
        {
            await _exerciseProgressionView.RemoveOneFruit();
        }
    }
}
