/*
 * Shows tooltips over the teacher screen, either one at a time or a whole set at once. Each
 * TooltipSet groups TooltipConfigurations, and each configuration pairs a tooltip RectTransform
 * with an anchor and a screen-space offset. Both show methods first await HideAllTooltips, which
 * fades out every tooltip in every set and then deactivates them. They then activate, position and
 * fade in the tooltips they need. HideTooltip and GetTooltipCount act on the set last passed to a
 * show method, which is stored in currentTooltipSet. All fades are stepped once per frame on the
 * Update player loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace MelvoRio.CantWaitToLearn.TeacherScreen
{
    public class TeacherToolTooltipsView : MonoBehaviour
    {
        [SerializeField] private List<TooltipSet> tooltipSets;
        [SerializeField] private Button tooltipsInteractionBlockerButton; // an transparent button that covers the whole screen
        [SerializeField] private CanvasGroup canvasGroup; // the canvas group that contains the tooltips, it blocks the interactions with the screen
        
        /// <summary>
        /// Fade length in seconds; it is measured with Time.deltaTime, so it follows scaled game
        /// time.
        /// </summary>
        private float fadeDuration = 0.3f;
        
        public Button TooltipsInteractionBlockerButton => tooltipsInteractionBlockerButton;
        public List<TooltipSet> TooltipSets => tooltipSets;
        public TooltipSet CurrentTooltipSet => currentTooltipSet;

        private TooltipSet currentTooltipSet;
        /// <summary>
        /// Null when no single tooltip is tracked. ShowTooltip sets it, HideAllTooltips clears it,
        /// and HideTooltip clears it only when hiding that same index.
        /// </summary>
        private int? currentlyShownTooltipIndex;
        
        [Serializable]
        public class TooltipConfiguration
        {
            public RectTransform tooltip;
            public RectTransform anchor;
            /// <summary>
            /// Added in screen pixels to the anchor's screen point before the point is converted
            /// into the tooltip parent's local space.
            /// </summary>
            public Vector2 offset;
        }

        [Serializable]
        public class TooltipSet
        {
            public Button tooltipSetTrigger; // the button that will trigger the tooltip set to show
            public List<TooltipConfiguration> tooltips;
        }

        /// <summary>
        ///  Shows a specific tooltip and hides others
        /// </summary>
        /// <param name="index"></param>
        public async UniTask ShowTooltip(int index, TooltipSet tooltipSet)
        {
            // The set is stored before the range check, so an out-of-range index still switches
            // the current set while showing nothing.
            currentTooltipSet = tooltipSet;
            
            if (index < 0 || index >= currentTooltipSet.tooltips.Count)
            {
                return;
            }

            // Every tooltip is faded out first, even ones already at alpha 0, so this call waits
            // at least about fadeDuration before anything appears.
            await HideAllTooltips();

            canvasGroup.alpha = 1;

            var config = currentTooltipSet.tooltips[index];
            config.tooltip.gameObject.SetActive(true);
            // The tooltip is activated before it is positioned, and it stays at the anchor
            // position found at this moment.
            PositionTooltip(config.tooltip, config.anchor, config.offset);
            
            currentlyShownTooltipIndex = index;

            var view = GetTooltipViewFromRectTransform(config.tooltip);
            if (view != null)
            {
                // In single-tooltip mode the controls are shown; ShowAllTooltipsForSet hides them
                // instead.
                view.ControlsContainer.SetActive(true);
                // The fade is awaited, so the returned task completes only once the tooltip is
                // fully visible.
                await FadeCanvasGroup(view.TooltipCanvasGroup, true, fadeDuration);
            }
        }

        public async UniTask HideTooltip(int index)
        {
            if (currentTooltipSet == null || index < 0 || index >= currentTooltipSet.tooltips.Count)
            {
                return;
            }

            var configToHide = currentTooltipSet.tooltips[index];
            if (configToHide != null && configToHide.tooltip != null)
            {
                var tooltipItemView = GetTooltipViewFromRectTransform(configToHide.tooltip);
                if (tooltipItemView != null)
                {
                    // The fade finishes before the object is deactivated, so the fade-out can be
                    // seen.
                    await FadeCanvasGroup(tooltipItemView.TooltipCanvasGroup, false, fadeDuration);
                }
                configToHide.tooltip.gameObject.SetActive(false);
                
                // Hiding some other index leaves the tracked index unchanged.
                if (currentlyShownTooltipIndex == index)
                {
                    currentlyShownTooltipIndex = null;
                }
            }
        }

        /// <summary>
        ///  Shows all tooltips in a tooltip set
        /// </summary>
        /// <param name="tooltipSet"></param>
        public async UniTask ShowAllTooltipsForSet(TooltipSet tooltipSet)
        {
            currentTooltipSet = tooltipSet;
            await HideAllTooltips();
            canvasGroup.alpha = 1;
            
            for (int i = 0; i < tooltipSet.tooltips.Count; i++)
            {
                var config = tooltipSet.tooltips[i];
                config.tooltip.gameObject.SetActive(true);
                PositionTooltip(config.tooltip, config.anchor, config.offset);

                var view = GetTooltipViewFromRectTransform(config.tooltip);
                if (view != null)
                {
                    view.ControlsContainer.SetActive(false);
                    // The fades are started but not awaited, so they run together and this method
                    // returns before they finish. currentlyShownTooltipIndex stays null here.
                    FadeCanvasGroup(view.TooltipCanvasGroup, true, fadeDuration).Forget(); // start showing all tooltips independently
                }
            }
        }

        public async UniTask HideAllTooltips()
        {
            var hideTasks = new List<UniTask>();
            
            // fade out all tooltips in all sets
            foreach (var tooltipSet in tooltipSets)
            {
                foreach (var config in tooltipSet.tooltips)
                {
                    var view = GetTooltipViewFromRectTransform(config.tooltip);
                    if (view != null)
                    {
                        // All fade-outs run at the same time, so the total wait is about one
                        // fadeDuration rather than one per tooltip.
                        hideTasks.Add(FadeCanvasGroup(view.TooltipCanvasGroup, false, fadeDuration));
                    }
                }
            }
            
            // tasks => when all of them are done
            await UniTask.WhenAll(hideTasks);
            
            // disable all tooltips after fade out
            foreach (var tooltipSet in tooltipSets)
            {
                foreach (var config in tooltipSet.tooltips)
                {
                    // Tooltips with no TooltipItemView skip the fade, but they are deactivated
                    // only after the other fades complete.
                    config.tooltip.gameObject.SetActive(false);
                }
            }
            
            currentlyShownTooltipIndex = null;
        }

        
        public int GetTooltipCount()
        {
            // Returns 0 until a show method has chosen a set.
            return currentTooltipSet?.tooltips.Count ?? 0;
        }

        public TooltipItemView GetTooltipViewFromRectTransform(RectTransform rectTransform)
        {
            return rectTransform.GetComponent<TooltipItemView>();
        }
        
        private async UniTask FadeCanvasGroup(CanvasGroup canvasGroup, bool fadeIn, float duration)
        {
            float endAlpha = fadeIn ? 1 : 0;
            // The fade starts from the current alpha, so interrupting a fade continues from where
            // it stopped. For example, with a start of 0.4 and a fade-in, at 0.15 s of 0.3 s the
            // alpha is Lerp(0.4, 1, 0.5) = 0.7.
            float startAlpha = canvasGroup.alpha;
            float elapsedTime = 0f;
            
            while (elapsedTime < duration)
            {
                elapsedTime += Time.deltaTime;
                
                // Mathf.Lerp clamps t to the range 0 to 1, so a last frame that overshoots the
                // duration does not push the alpha past endAlpha.
                var current = Mathf.Lerp(startAlpha, endAlpha, elapsedTime / duration);
                canvasGroup.alpha = current;
                
                await UniTask.Yield(PlayerLoopTiming.Update); // yield execution to the next frame
            }

            // Sets the exact end value. With a duration of 0 the loop is skipped and this line
            // alone applies the change.
            canvasGroup.alpha = endAlpha;
        }

        private void PositionTooltip(RectTransform tooltip, RectTransform anchor, Vector2 offset)
        {
            // Passing a null camera fits a Screen Space - Overlay canvas, where world positions
            // are already screen points.
            Vector2 screenPosition = RectTransformUtility.WorldToScreenPoint(null, anchor.position);
            screenPosition += offset;

            // If the conversion fails, the tooltip keeps its previous position.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(tooltip.parent as RectTransform, screenPosition, null, out Vector2 localPoint))
            {
                tooltip.localPosition = localPoint;
            }
        }
    }
}
