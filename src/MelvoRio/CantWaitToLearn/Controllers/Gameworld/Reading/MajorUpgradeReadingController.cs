/*
 * Plays the reveal of a major upgrade during reading. On the first OnOpenedRewardMajorRx event it
 * clones the matching upgrade object from the current story into the view, grows it in the centre,
 * then moves, rotates and scales it onto the original, which is shown in its place. Particles play
 * at the original's position as the shrink ends. 0.6 s after the move, the id is pushed to
 * OnMajorUpgradeReceivedRx. AddTo ties the subscription to this component's lifetime.
 */
using System;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UniRx;
using UnityEngine;
using Zenject;
using MelvoRio.CantWaitToLearn.Gameworld;
using MelvoRio.CantWaitToLearn.Gameworld.Reading;

namespace MelvoRio.CantWaitToLearn.Controllers.Gameworld.Reading {
    public class MajorUpgradeReadingController : MonoBehaviour
    {
        [Inject]
        MajorUpgradeReadingView view;
        [Inject]
        GameworldReadingController gameworldReadingController;

        /// <summary>
        /// Holds the id from ShowMajorUpgrade until CompleteFlow publishes it.
        /// </summary>
        string majorUpgradeId;

        // Start is called before the first frame update
        void Start()
        {
            Subscribe();
        }

        public void Subscribe()
        {
            // First() takes a single event and then completes, so later rewards are handled only
            // if Subscribe is called again.
            gameworldReadingController.OnOpenedRewardMajorRx.First().Subscribe(data =>
            {
                ShowMajorUpgrade(data);
            }).AddTo(this);
        }

        /// <summary>
        /// The method is async void so the Rx callback can start it without awaiting, and each
        /// animation stage awaits the one before it.
        /// </summary>
        private async void ShowMajorUpgrade(MajorUpgradeStruc data)
        {

            majorUpgradeId = data.nextId;

            // The original stays in the story, and the copy parented to the view is the object
            // that animates.
            GameObject upgradeInStoryGO = FindUpgradeGameObjectByName(majorUpgradeId, gameworldReadingController.GetCurrentStory());
            GameObject upgradeGONew = Instantiate(upgradeInStoryGO, view.transform);

            // set in correct position, size and color
            upgradeGONew.transform.localPosition = Vector3.zero;
            upgradeGONew.transform.localScale = Vector3.one;
            // Clearing the tint and material makes the copy render its plain sprite, whatever the
            // story object was drawn with.
            upgradeGONew.GetComponent<UnityEngine.UI.Image>().color = Color.white;
            upgradeGONew.GetComponent<UnityEngine.UI.Image>().material = null;

            // show game object at zero position and animate
            upgradeGONew.SetActive(true);

            await showcaseUpgrade(upgradeGONew);

            await AnimateUpgradeToPosition(upgradeGONew, upgradeInStoryGO);

            await UniTask.Delay(TimeSpan.FromSeconds(0.6f));

            CompleteFlow();
        }

        object GetTransformDataBasedOnMajorUpgradeId(string id)
        {
            return new
            {

            };
        }

        async UniTask showcaseUpgrade(GameObject upgradeGO)
        {
            // scale it up for slightly bigger size in the center
            Tween scaleTween = upgradeGO.transform.DOScale(1.8f, 1.2f).SetEase(Ease.OutBack);
            // This lowers the OutBack overshoot from DOTween's default of about 1.7, while the
            // object still scales from 1 to 1.8 over 1.2 s.
            scaleTween.easeOvershootOrAmplitude = 0.6f;
            await scaleTween;
        }

        private async UniTask AnimateUpgradeToPosition(GameObject upgradeGO, GameObject upgradeInStoryGO)
        {
            float duration = 0.9f;

            float PositionSide = upgradeInStoryGO.GetComponent<RectTransform>().rect.width;
            float PositionCenter = upgradeGO.GetComponent<RectTransform>().rect.width;

            // This is the width ratio that the final shrink targets. For example, a story object
            // 100 wide and a copy 200 wide give 0.5.
            float totalSizeRatio = Mathf.Min(PositionSide / PositionCenter);
            // With duration 0.9: a 10% grow over 0.27 s (1.8 to 1.98), a hold of 0.36 s, then a
            // shrink over 0.27 s. Particles fire at 0.9 s, followed by a 0.5 s punch.
            Sequence uniqueSeq = DOTween.Sequence();
            uniqueSeq.Append(upgradeGO.transform.DOScale(upgradeGO.transform.localScale.x * 1.1f, duration * 0.3f).SetEase(Ease.OutQuad));
            uniqueSeq.AppendInterval(duration * 0.4f);
            uniqueSeq.Append(upgradeGO.transform.DOScale(totalSizeRatio, duration * 0.3f).SetEase(Ease.InQuart));
            uniqueSeq.AppendCallback(() =>
            {
                PlayParticlesFromUpgrade(upgradeInStoryGO, gameworldReadingController.GetCurrentStory());
            });
            uniqueSeq.Append(upgradeGO.transform.DOPunchScale(-Vector3.one * 0.05f, 0.5f, 1, 0.3f));
            uniqueSeq.Play();


            // Move and rotate run alongside the sequence over the same 0.9 s.
            upgradeGO.transform.DOMove(upgradeInStoryGO.transform.position, duration).SetEase(Ease.InOutQuad);
            upgradeGO.transform.DORotate(upgradeInStoryGO.transform.rotation.eulerAngles, duration).SetEase(Ease.InOutQuad);

            await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(duration));

            // The copy is swapped for the original, which gets the same tint and material reset as
            // the copy had.
            upgradeGO.SetActive(false);
            upgradeInStoryGO.SetActive(true);
            upgradeInStoryGO.GetComponent<UnityEngine.UI.Image>().color = Color.white;
            upgradeInStoryGO.GetComponent<UnityEngine.UI.Image>().material = null;
            await UniTask.CompletedTask;
        }

        private void CompleteFlow()
        {
            gameworldReadingController.OnMajorUpgradeReceivedRx.OnNext(majorUpgradeId);
        }

        private GameObject FindUpgradeGameObjectByName(string name, GameworldStoryView story)
        {
            foreach (var upgrade in story.majorUpgradeObjects)
            {
                // Matching is by substring, and the first list entry whose name occurs in the id
                // wins; for example, id "Boat_2" matches an object named "Boat". Null is returned
                // when nothing matches.
                if (name.IndexOf(upgrade.name) != -1)
                {
                    return upgrade;
                }
            }
            return null;
        }

        private void PlayParticlesFromUpgrade(GameObject UpgradeGameObject, GameworldStoryView story)
        {
            // Moves the particle system to the upgrade's x and y but keeps its own z.
            Vector3 PreviousPosition = story.UnlockMajorUpgradeParticleSystem.gameObject.transform.position;
            story.UnlockMajorUpgradeParticleSystem.gameObject.transform.position = new Vector3(UpgradeGameObject.transform.position.x, 
                                                                                               UpgradeGameObject.transform.position.y, 
                                                                                               PreviousPosition.z);
            story.UnlockMajorUpgradeParticleSystem.Play();
        }
    }
}
