/*
 * Runs the step-by-step tooltip walkthroughs on the teacher screen over the tooltip sets held by
 * the injected view. InitializeTooltips must run first: it resets the position, registers the
 * pointer-down handlers, wires every tooltip's Next and Back events to this controller, and shows
 * the first tooltip only when hasSeenTooltips is false. After that, Next and Back presses move
 * through the tooltips using the shared currentTooltipIndex. Pressing a set's trigger shows that
 * whole set, and pressing the background blocker closes everything at once.
 */
using System;
using Cysharp.Threading.Tasks;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
// using MelvoRio.CantWaitToLearn.General;
// using MelvoRio.CantWaitToLearn.FirestoreStorage.Providers;
// using MelvoRio.CantWaitToLearn.TeacherScreen.SubPages;
using Zenject;

namespace MelvoRio.CantWaitToLearn.TeacherScreen
{
    public class TeacherToolTooltipsController : MonoBehaviour
    {
        [Inject] private readonly TeacherToolTooltipsView view;
        private int currentTooltipIndex = 0;

        /// <summary>
        /// The tooltipIndex argument picks which set gets its tooltips wired and, for a first-time
        /// viewer, shown. Because hasSeenTooltips defaults to true, a call without arguments only
        /// wires the tooltips and then hides the view.
        /// </summary>
        public async UniTaskVoid InitializeTooltips(bool hasSeenTooltips = true, int tooltipIndex = 0)
        {
            currentTooltipIndex = 0;

            view.gameObject.SetActive(true);
            Subscribe();

           
            // Everything is hidden before any tooltip is wired, so nothing left over from a
            // previous run stays on screen.
            await view.HideAllTooltips();

            for (int i = 0; i < view.TooltipSets[tooltipIndex].tooltips.Count; i++)
            {
                var tooltipRectTransform = view.TooltipSets[tooltipIndex].tooltips[i].tooltip;
                var tooltipView = view.GetTooltipViewFromRectTransform(tooltipRectTransform);
                if (tooltipView != null)
                {
                    // Each tooltip is told its own position and the set's size. For example, a
                    // three-tooltip set gives positions 0, 1 and 2, each with a count of 3.
                    tooltipView.Initialize(i, view.TooltipSets[tooltipIndex].tooltips.Count);
                    // We have to unsub in the case we have not called OnDestroy from the previous scene unload. (Back button in learning explorer)
                    tooltipView.OnNext -= HandleNextPressed;
                    tooltipView.OnBack -= HandleBackPressed;
                    // Removing the handler before adding it means calling InitializeTooltips again
                    // still leaves exactly one handler per event.
                    tooltipView.OnNext += HandleNextPressed;
                    tooltipView.OnBack += HandleBackPressed;
                }
            }

            if (!hasSeenTooltips && view.TooltipSets.Count > 0 && view.TooltipSets[tooltipIndex].tooltips.Count > 0)
            {
                await view.ShowTooltip(0,  view.TooltipSets[tooltipIndex]);
            }
            else
            {
                // This branch also runs for first-time viewers when the chosen set has no
                // tooltips, so the overlay never stays open with nothing in it.
                view.gameObject.SetActive(false);
            }
        }

        // Choice made for a flat dispose functionality, this way everything get's disposed properly if it is not the first time opening this class. 
        CompositeDisposable disposables = new CompositeDisposable();
        private void Subscribe()
        {
            // Clear disposes the subscriptions from the previous call, so repeated initialisation
            // does not stack pointer-down handlers.
            disposables.Clear();
            foreach (var tooltipSet in view.TooltipSets)
            {
                // The lambda captures its own tooltipSet, so each trigger opens only the set it
                // belongs to.
                var disposableButton = tooltipSet.tooltipSetTrigger.OnPointerDownAsObservable()
                    .Subscribe(_ =>
                    {
                        view.gameObject.SetActive(true);
                        view.ShowAllTooltipsForSet(tooltipSet).Forget();
                    });
                
                disposables.Add(disposableButton);
            }    
            
            
            // Clicking the background should close all tooltips together, not back and forth through each one
            var disposable = view.TooltipsInteractionBlockerButton.OnPointerDownAsObservable()
                .Subscribe(async _ =>
                {
                    await view.HideAllTooltips();
                    view.gameObject.SetActive(false);
                });
            
            disposables.Add(disposable);
        }

        private void HandleNextPressed(int index)
        {
            // The index from the event is not used; the step is taken from currentTooltipIndex.
            ShowNextTooltip().Forget();
        }

        private void HandleBackPressed(int index)
        {
            ShowPreviousTooltip().Forget();
        }

        public async UniTaskVoid ShowNextTooltip()
        {

                await view.HideTooltip(currentTooltipIndex);

                currentTooltipIndex++;
                // Moving past the last tooltip ends the walkthrough. With three tooltips, pressing
                // Next on index 2 makes it 3, which is not below 3, so the index goes back to 0
                // and the overlay closes.
                if (currentTooltipIndex >= view.GetTooltipCount())
                {
                    currentTooltipIndex = 0;
                    await view.HideAllTooltips();
                    view.gameObject.SetActive(false);
                }
                else
                {
                    // The next tooltip comes from view.CurrentTooltipSet, not from the set chosen
                    // in InitializeTooltips.
                    await view.ShowTooltip(currentTooltipIndex, view.CurrentTooltipSet);
                }
        }

        public async UniTaskVoid ShowPreviousTooltip()
        {
            
                await view.HideTooltip(currentTooltipIndex);

                currentTooltipIndex--;
                // Back wraps around instead of closing. With three tooltips, Back on index 0 gives
                // -1, which becomes 2, the last tooltip.
                if (currentTooltipIndex < 0)
                {
                    currentTooltipIndex = view.GetTooltipCount() - 1;
                }

                await view.ShowTooltip(currentTooltipIndex, view.CurrentTooltipSet);
            
        }

        private void OnDestroy()
        {
            // Every level is null-checked because the view and its serialized lists may already be
            // torn down when this component is destroyed.
            if (view != null && view.TooltipSets != null)
            {
                foreach (var tooltipSet in view.TooltipSets)
                {
                    if (tooltipSet != null && tooltipSet.tooltips != null)
                    {
                        foreach (var tooltip in tooltipSet.tooltips)
                        {
                            if (tooltip != null && tooltip.tooltip != null)
                            {
                                var tooltipView = view.GetTooltipViewFromRectTransform(tooltip.tooltip);
                                if (tooltipView != null)
                                {
                                    // Clean up event subscriptions to prevent leaks
                                    tooltipView.OnNext -= HandleNextPressed;
                                    tooltipView.OnBack -= HandleBackPressed;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
