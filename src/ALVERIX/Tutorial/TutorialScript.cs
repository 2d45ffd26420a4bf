/*
 * Drives a scripted tutorial on top of live UI. A subclass implements Play and, in sequence, plays
 * narrated steps through the shared TutorialStepPlayer and waits for the player to press a given
 * toggle, button or screen area. Each wait lifts its target onto a high-order sorting canvas and
 * starts a background countdown that shows a focus mask if the player hesitates. When the target
 * is used, the wait cancels the countdown, hides the mask, stops repeating and removes only the
 * canvas parts it added. Init must run first, because every method uses the controller, step
 * player and token it stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ALVERIX.Utils;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;

namespace ALVERIX.Tutorial
{
    public abstract class TutorialScript : MonoBehaviour, IDisposable
    {
        /// <summary>
        /// Must be assigned in the inspector; OverrideSorting uses it on every wait without a
        /// check.
        /// </summary>
        [SerializeField] private CanvasScaler scaler;

        protected TutorialController Controller;
        /// <summary>
        /// Script-wide token: every step and replay token is linked to it, and every wait passes it
        /// on, so cancelling it ends the whole script.
        /// </summary>
        private CancellationToken CancellationToken;
        /// <summary>
        /// Token of the step most recently started by PlayStep; SkipStep cancels it to cut that
        /// narration short without ending the script.
        /// </summary>
        private CancellationTokenSource _stepCts;
        /// <summary>
        /// Components that OverrideSorting added for the current wait, or null where the target
        /// already had one; each new wait overwrites them.
        /// </summary>
        private GraphicRaycaster _overridenRaycaster;
        private Canvas _overridenCanvas;
        /// <summary>
        /// Steps replayed when the repeat event fires; null means repeating is off.
        /// </summary>
        private TutorialStepSO[] _stepsForRepeat;
        /// <summary>
        /// True while a replay runs; it blocks overlapping replays and pauses the focus-mask
        /// countdown.
        /// </summary>
        private bool isPlayRepeat;
        private CancellationTokenSource _repeatStepCts;
        /// <summary>
        /// Seconds counted toward showing the focus mask, shared by the countdown loop and
        /// ResetFocusMaskDelay.
        /// </summary>
        private float _elapsedTime;
        public TutorialStepPlayer StepPlayer { get; private set; }
        /// <summary>
        /// Subscribes RepeatStep to the step player's repeat event, so a repeat click replays the
        /// registered steps.
        /// </summary>
        public virtual void Init(TutorialController controller, TutorialStepPlayer stepPlayer, CancellationToken ct)
        {
            Controller = controller;
            StepPlayer = stepPlayer;
            CancellationToken = ct;
            
            StepPlayer.OnRepeat += RepeatStep;
        }

        /// <summary>
        /// Restarts the mask countdown and ends the current step and any replay; the script keeps
        /// running because PlayStep and RepeatStepAsync absorb these cancellations.
        /// </summary>
        public void SkipStep()
        {
            ResetFocusMaskDelay();
            
            if (_stepCts != null && !_stepCts.IsCancellationRequested)
            {
                _stepCts.Cancel();
            }
            SkipRepeatStep();
        }

        public void SkipRepeatStep()
        {
            if (_repeatStepCts != null && !_repeatStepCts.IsCancellationRequested)
            {
                _repeatStepCts.Cancel();
            }
        }

        public void RepeatStep()
        {
            RepeatStepAsync();
        }
        
        protected virtual async UniTask RepeatStepAsync()
        {
            // Does nothing unless ActivateRepeating registered steps, and ignores repeat clicks
            // while a replay is already running.
            if (_stepsForRepeat == null || isPlayRepeat) 
                return;
            
            isPlayRepeat = true;
            try
            {
                _repeatStepCts = new CancellationTokenSource();    
                // Linked so the replay stops either on SkipRepeatStep or when the script token is
                // cancelled.
                var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(_repeatStepCts.Token, CancellationToken);
            
                foreach (var step in _stepsForRepeat)
                {
                    // Checked between steps, so a cancel during one step stops the next from
                    // starting.
                    linkedCts.Token.ThrowIfCancellationRequested();
                    await StepPlayer.PlayStep(step, linkedCts.Token);    
                }
            }
            catch (OperationCanceledException)
            {
                return;
            }
            finally
            {
                // Restarts the countdown after a replay, so the player gets the full delay again
                // before the mask appears.
                ResetFocusMaskDelay();
                isPlayRepeat = false;
            }
        }

        /// <summary>
        /// The list stays active until a wait completes or the focus mask appears, since both call
        /// DeactivateRepeating.
        /// </summary>
        public void ActivateRepeating(params TutorialStepSO[] stepsForRepeat)
        {
            _stepsForRepeat = stepsForRepeat;
        }

        /// <summary>
        /// Dropping the token source after cancelling makes later SkipRepeatStep calls no-ops until
        /// a new replay starts.
        /// </summary>
        public void DeactivateRepeating()
        {
            _stepsForRepeat = null;
            ResetFocusMaskDelay();
            SkipRepeatStep();
            _repeatStepCts = null;
        }

        /// <summary>
        /// Returns the previous token so a subclass can restore it; linked sources created before
        /// the swap still follow the old token.
        /// </summary>
        protected CancellationToken UpdateCancellationToken(CancellationToken newToken)
        {
            var current = CancellationToken;
            CancellationToken = newToken;
            
            return current;
        }
        public abstract UniTask Play();

        /// <summary>
        /// The mask target defaults to the toggle's target graphic; only a change to on counts, so
        /// switching the toggle off leaves the wait pending.
        /// </summary>
        public async UniTask WaitForToggleSelect(Toggle toggle, RectTransform customFocusMaskTransform = null, bool keepOriginalSize = false, bool squareCutout = false, FocusMaskConfigSO config = null)
        {
            var (raycaster, canvas) = OverrideSorting(toggle.gameObject);
            _overridenRaycaster = raycaster;
            _overridenCanvas = canvas;
            
            var cts = new CancellationTokenSource();
            var focusMaskTarget = customFocusMaskTransform != null ? customFocusMaskTransform : toggle.targetGraphic.rectTransform;
            // Not awaited: the countdown runs alongside the wait and is stopped through cts once
            // the target is used.
            ShowFocusMaskWithDelay(focusMaskTarget, cts.Token, keepOriginalSize, squareCutout, config);
            
            await toggle.OnValueChangedAsObservable()
                .Where(v => v).FirstOrDefault()
                .ToUniTask(cancellationToken: CancellationToken);

            // Cancelled first so the mask cannot appear after the target was used.
            cts.Cancel();
            DeactivateRepeating();
            Controller.FocusMask.Hide(immediately: false);
            DestroyOverridenComponents();
        }
        
        /// <summary>
        /// The sorting override and the default mask target are the group object, so all its
        /// toggles are lifted and framed together.
        /// </summary>
        public async UniTask WaitForAnyToggleSelect(ToggleGroup toggleGroup, RectTransform customFocusMaskTransform = null, bool keepOriginalSize = false, bool squareCutout = false, FocusMaskConfigSO config = null)
        {
            // GetComponentsInChildren also returns a Toggle on the group object itself.
            Toggle[] toggles = toggleGroup.GetComponentsInChildren<Toggle>();
            
            var (raycaster, canvas) = OverrideSorting(toggleGroup.gameObject);
            _overridenRaycaster = raycaster;
            _overridenCanvas = canvas;
            
            var cts = new CancellationTokenSource();
            RectTransform focusMaskTarget = customFocusMaskTransform != null ? customFocusMaskTransform : toggleGroup.transform as RectTransform;
            ShowFocusMaskWithDelay(focusMaskTarget, cts.Token, keepOriginalSize, squareCutout, config);

            var togglesObservable = toggles.Select(toggle =>
                toggle.OnValueChangedAsObservable().Where(v => v));
            
            // Merge combines every toggle's stream, and FirstOrDefault completes on whichever
            // toggle is switched on first.
            await togglesObservable
                .Merge()
                .FirstOrDefault()
                .ToUniTask(cancellationToken: CancellationToken);
            
            cts.Cancel();
            DeactivateRepeating();
            Controller.FocusMask.Hide(immediately: false);
            DestroyOverridenComponents();
        }
        public async UniTask WaitForButtonClick(Button button, RectTransform customFocusMaskTransform = null, bool keepOriginalSize = false, bool squareCutout = false, FocusMaskConfigSO config = null)
        {
            var (raycaster, canvas) = OverrideSorting(button.gameObject);
            _overridenRaycaster = raycaster;
            _overridenCanvas = canvas;
            
            var cts = new CancellationTokenSource();
            RectTransform focusMaskTarget = customFocusMaskTransform != null ? customFocusMaskTransform : button.targetGraphic.rectTransform;
            ShowFocusMaskWithDelay(focusMaskTarget, cts.Token, keepOriginalSize, squareCutout, config);
            
            await button.OnClickAsObservable().FirstOrDefault()
                .ToUniTask(cancellationToken: CancellationToken);
            
            cts.Cancel();
            DeactivateRepeating();
            Controller.FocusMask.Hide(immediately: false);
            DestroyOverridenComponents();
        }
        
        /// <summary>
        /// Builds a temporary invisible button under the controller's base container with the given
        /// placement, waits for it as for any button, then destroys it.
        /// </summary>
        public async UniTask WaitForAreaClick(Vector2 position, Vector2 pivot, Vector2 size, RectTransform customFocusMaskTransform = null, bool keepOriginalSize = false, bool squareCutout = false, FocusMaskConfigSO config = null)
        {
            var obj = new GameObject("ClickableArea", typeof(RectTransform), typeof(Image), typeof(Button));
            var image = obj.GetComponent<Image>();
            var button = obj.GetComponent<Button>();
            
            obj.transform.SetParent(Controller.BaseContainer, false);
            var areaTransform = obj.transform as RectTransform;
            areaTransform.position = position;
            areaTransform.pivot = pivot;
            areaTransform.sizeDelta = size;
            areaTransform.SetPivot(new Vector2(0.5f, 0.5f));
            
            image.SetAlpha(0);
            
            await WaitForButtonClick(button, customFocusMaskTransform, keepOriginalSize, squareCutout, config);
            Object.Destroy(obj);
        }
        
        /// <summary>
        /// A skip through SkipStep makes this return normally, while cancellation of the script
        /// token propagates to the caller.
        /// </summary>
        public virtual async UniTask PlayStep(TutorialStepSO step)
        {
            _stepCts = new CancellationTokenSource();
            var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(_stepCts.Token, CancellationToken);
            // Placed outside the try, so an already cancelled script token throws straight to the
            // caller.
            linkedCts.Token.ThrowIfCancellationRequested();
            try
            {
                await StepPlayer.PlayStep(step, linkedCts.Token);
            }
            catch (OperationCanceledException)
            {
                // Only cancellation of the script token is rethrown; a skip is swallowed and the
                // script moves on.
                if (CancellationToken.IsCancellationRequested)
                {
                    throw;
                }
            }
        }
        
        /// <summary>
        /// Places the object on a canvas with override sorting and order 100, so it draws above UI
        /// in lower sorting orders.
        /// </summary>
        private (GraphicRaycaster, Canvas) OverrideSorting(GameObject gameObject)
        {
            var addedCanvas = false;
            if (!gameObject.TryGetComponent(out Canvas canvas))
            {
                canvas = gameObject.AddComponent<Canvas>();
                addedCanvas = true;
            }
            canvas.overrideSorting = true;
            canvas.sortingOrder = 100;
            // Turning the scaler off and on runs its OnDisable and OnEnable, so it applies its
            // scaling again after the canvas change.
            scaler.enabled = false;
            scaler.enabled = true;
            
            // A nested canvas needs its own raycaster to receive clicks. Existing components are
            // reused and kept; only added ones are returned for DestroyOverridenComponents.
            var addedRaycaster = false;
            if (!gameObject.TryGetComponent(out GraphicRaycaster raycaster))
            {
                raycaster = gameObject.AddComponent<GraphicRaycaster>();
                addedRaycaster = true;
            }
            
            return (addedRaycaster ? raycaster : null, addedCanvas ? canvas : null);
        }
        
        public void ResetFocusMaskDelay()
        {
            _elapsedTime = 0f;
        }
        
        /// <summary>
        /// Accumulates Time.deltaTime each Update, paused during a replay, then ends repeating and
        /// shows the mask. Example with a 5-second delay: at 3 seconds a 2-second replay runs, and
        /// its reset starts a full 5 seconds again, so the mask appears at 3 + 2 + 5 = 10 seconds.
        /// </summary>
        private async UniTask ShowFocusMaskWithDelay(RectTransform target, CancellationToken cancellationToken, bool keepOriginalSize, bool squareCutout, FocusMaskConfigSO config)
        {
            // Linked so either the script token or the wait's own token stops the countdown.
            var ct = CancellationTokenSource.CreateLinkedTokenSource(CancellationToken, cancellationToken).Token;
            
            _elapsedTime = 0f;
            int delay = Controller.Config.SecondsUntilFocusMaskInvoke;
                
            while (_elapsedTime < delay && !ct.IsCancellationRequested)
            {
                if (!isPlayRepeat)
                    _elapsedTime += Time.deltaTime;    
                
                await UniTask.Yield(PlayerLoopTiming.Update, ct);
            }

            // Skips the mask when the loop ended because the wait completed or the script was
            // cancelled.
            if (!ct.IsCancellationRequested)
            {
                DeactivateRepeating();
                Controller.FocusMask.ShowFor(target, keepOriginalSize, squareCutout, config);        
            }
        }
        
        /// <summary>
        /// Reuses the focus-mask delay, converted to milliseconds: 3 seconds becomes 3000.
        /// </summary>
        public async UniTask HideAfterDelay(GameObject target)
        {
            await UniTask.Delay(Controller.Config.SecondsUntilFocusMaskInvoke * 1000);
            target.SetActive(false);
        }

        /// <summary>
        /// The sorting override and the default mask target are the first button's parent, so
        /// covering every button needs the buttons to share that parent.
        /// </summary>
        public async UniTask<Button> WaitForAnyButtonsClick(IEnumerable<Button> buttons, RectTransform customFocusMaskTransform = null, bool keepOriginalSize = false, bool squareCutout = false, FocusMaskConfigSO config = null)
        {
            if (buttons == null || !buttons.Any())
            {
                Debug.LogError("At least one button must be provided.");
            }
            
            var (raycaster, canvas) = OverrideSorting(buttons.First().transform.parent.gameObject);
            _overridenRaycaster = raycaster;
            _overridenCanvas = canvas;
            
            var cts = new CancellationTokenSource();
            RectTransform focusMaskTarget = customFocusMaskTransform ?? buttons.First().transform.parent as RectTransform;
            ShowFocusMaskWithDelay(focusMaskTarget, cts.Token, keepOriginalSize, squareCutout, config);
            
            // Each click is mapped to its own button, so the merged stream reports which one was
            // pressed.
            var buttonObservables = buttons.Select(button => button.OnClickAsObservable().Select(_ => button));
            
            var clickedButton = await buttonObservables
                .Merge()
                .FirstOrDefault()
                .ToUniTask(cancellationToken: CancellationToken);
            
            cts.Cancel();
            DeactivateRepeating();
            Controller.FocusMask.Hide(immediately: false);
            DestroyOverridenComponents();
            
            return clickedButton;
        }

        /// <summary>
        /// Removes only the components added by the most recent wait.
        /// </summary>
        public void Dispose()
        {
            DestroyOverridenComponents();
        }

        private void DestroyOverridenComponents()
        {
            if (_overridenRaycaster != null)
            {
                Destroy(_overridenRaycaster);
            }
            
            if (_overridenCanvas != null)
            {
                Destroy(_overridenCanvas);
            }
        }
    }
}
