/*
 * Fades a CanvasGroup's alpha between 0 and 1 over fadeDuration seconds and reports progress
 * through State. Every show or hide increments version and keeps its own copy of the new value.
 * The delay wait and each fade frame compare that copy with version and quit once a newer call has
 * run, leaving alpha where it stopped. Hide jumps straight to hidden, while HideAsync fades and
 * deactivates the object only at the end. ShowWithDelay wraps the UniTask path in an RSG promise.
 */
using System;
using Cysharp.Threading.Tasks;
using RSG;
using UnityEngine;

namespace Syvovo.ScreenTransition
{
    /// <summary>
    /// A full-screen loader that fades in over the screen and out again. A newer show or hide
    /// supersedes one still running; the superseded call then returns at once.
    /// </summary>
    public class FadeLoaderView : MonoBehaviour
    {
        [SerializeField] private float fadeDuration = 0.25f;

        private CanvasGroup canvasGroup;
        private int version;

        public FadeLoaderState State { get; private set; } = FadeLoaderState.None;

        private CanvasGroup Group => canvasGroup != null ? canvasGroup : canvasGroup = GetComponent<CanvasGroup>() ?? gameObject.AddComponent<CanvasGroup>();

        private void Awake()
        {
            // The loader starts hidden until someone shows it.
            if (State == FadeLoaderState.None)
            {
                Hide();
            }
        }

        public async UniTask ShowAsync(bool animate = true, float delay = 0f)
        {
            var current = ++version;
            if (delay > 0f)
            {
                await UniTask.Delay(TimeSpan.FromSeconds(delay));
                if (current != version) return;
            }
            // State is set before SetActive(true) so that Awake, which runs on first activation,
            // sees a state other than None and skips Hide; Hide would bump version and cancel this
            // show.
            State = FadeLoaderState.Animating;
            gameObject.SetActive(true);
            await Fade(current, 1f, animate);
        }

        public UniTask ShowWithDelayAsync(float delay = 0.1f)
        {
            return ShowAsync(true, delay);
        }

        /// <summary>
        /// The promise resolves once the loader is fully shown.
        /// </summary>
        public IPromise ShowWithDelay(float delayTime = 0.1f)
        {
            var promise = new Promise();
            Run().Forget();
            return promise;

            async UniTask Run()
            {
                try
                {
                    await ShowWithDelayAsync(delayTime);
                }
                catch (Exception e)
                {
                    promise.Reject(e);
                    return;
                }
                promise.Resolve();
            }
        }

        public async UniTask HideAsync(bool animate = true)
        {
            var current = ++version;
            // version is already bumped here, so even this early return cancels a show that is
            // still waiting on its delay.
            if (State == FadeLoaderState.Hidden) return;
            await Fade(current, 0f, animate);
        }

        public void Hide()
        {
            ++version;
            Group.alpha = 0f;
            State = FadeLoaderState.Hidden;
            gameObject.SetActive(false);
        }

        private async UniTask Fade(int current, float target, bool animate)
        {
            State = FadeLoaderState.Animating;
            var group = Group;
            // Raycasts stay blocked during a fade-out as well; only a completed hide releases
            // them.
            group.blocksRaycasts = true;
            if (animate && fadeDuration > 0f)
            {
                var start = group.alpha;
                // t grows by deltaTime after each yielded frame, so 0.25 s at 60 fps takes about
                // 15 frames; Mathf.Lerp clamps the overshoot of the last step to target.
                for (var t = 0f; t < fadeDuration;)
                {
                    await UniTask.Yield();
                    if (current != version || this == null) return;
                    t += Time.deltaTime;
                    group.alpha = Mathf.Lerp(start, target, t / fadeDuration);
                }
            }
            group.alpha = target;
            if (target > 0f)
            {
                State = FadeLoaderState.Shown;
            }
            else
            {
                State = FadeLoaderState.Hidden;
                group.blocksRaycasts = false;
                gameObject.SetActive(false);
            }
        }
    }
}
