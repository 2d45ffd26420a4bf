/*
 * Drives an onboarding teacher character that either speaks an audio clip or points a hand icon at
 * a button. While a sequence runs, the optional interaction blocker is activated, the optional
 * page swiper is disabled and the frame throttler is turned off; the sound and hand-icon paths
 * turn them back on when they end. ActiveWithSound waits for the clip's length, or for a tap when
 * skippable or in demo mode. ActiveWithHandIcon waits for one click on the lifted button, and
 * ActivateWithButton runs the first and then the second. OnDestroy re-enables the throttler in
 * case a sequence is cut short.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using MelvoRio.CantWaitToLearn.Shared;
using Zenject;
using MelvoRio.CantWaitToLearn.Audio;
using MelvoRio.CantWaitToLearn.Interactions;
using System.Linq;
using System.Threading;
using UnityEngine.SceneManagement;
using Onboarding;
using MelvoRio.CantWaitToLearn.Exercise;
using MelvoRio.CantWaitToLearn.Interactions.Shared.Feedback;
using Syvovo.Demo;
using MelvoRio.CantWaitToLearn.Helper;

public class VirtualTeacherOnboardingView : MonoBehaviour
{
    #region Zenject
    [Inject]
    private AudioController audioController;

    /// <summary>
    /// Optional injections may be null, so most uses go through the null-conditional operator.
    /// </summary>
    [Inject(Optional = true)]
    private IPageSwiper swiper;

    [Inject(Optional = true)]
    private ExerciseInteractionBlockView interactionBlocker;

    [Inject]
    private DemoMode demoMode;

    [Inject]
    private InteractionAudioHelper audioHelper;

    [Inject]
    private ALVERIX.Utils.FrameThrottler frameThrottler;


    #endregion

    #region SerializedFields
    [SerializeField]
    private ExerciseCharacterView character;

    [SerializeField]
    private HandIcon handIcon;

    [SerializeField]
    private AudioSource audioSource;
    #endregion

    public async UniTask ActiveWithSound(string audioId, Action onComplete = null, bool skippable = false, bool hideAfterComplete = false)
    {
        // Completed by OnFinish; awaiting its Task at the end keeps the caller waiting until the
        // timer fires or a tap skips.
        UniTaskCompletionSource taskCompletionSource = new UniTaskCompletionSource();

        gameObject.SetActive(true);
        character.gameObject.SetActive(true);
        handIcon.gameObject.SetActive(false);

        interactionBlocker?.Activate();
        swiper?.SetInteractivity(false);
        frameThrottler.Enabled = false; //Disable the frame throttler so we can apply the correct fade

        // The clip is loaded before the timer starts, so loading time does not count toward the
        // wait.
        await LoadAndPlayAudio(audioId);
        character.PlayAnimation(CharacterAnim.Talk);


        IDisposable timerDispose = null;
        IDisposable OnTapAnywhereDispose = null;

        // Timer uses the clip length; a null clip from LoadAndPlayAudio gives a zero-length timer.
        timerDispose = Observable.Timer(TimeSpan.FromSeconds(audioSource.clip != null ? audioSource.clip.length : 0f)).Subscribe(_ =>
        { 
          OnFinish();
        }).AddTo(this);

        // Demo mode makes every clip skippable; a tap on the blocker stops the audio and finishes
        // early.
        if (skippable || demoMode.IsDemo)
        {
            OnTapAnywhereDispose = interactionBlocker.OnBlockedTapRX.Subscribe(_ =>
            {
                audioSource?.Stop();
                OnFinish();
            }).AddTo(this);
        }

        await taskCompletionSource.Task;

        // Local function shared by the timer and tap paths. It disposes both subscriptions so the
        // other path cannot finish a second time, and TrySetResult tolerates a source that is
        // already completed.
        void OnFinish()
        {
            if (hideAfterComplete)
            {
                gameObject.SetActive(false);
            }
            interactionBlocker?.Deactivate();
            swiper?.SetInteractivity(true);
            character.PlayAnimation(CharacterAnim.Idle);
            frameThrottler.Enabled = true;
            // onComplete runs after input is restored, so the callback can start the next step.
            onComplete?.Invoke();
            timerDispose.Dispose();
            timerDispose = null;
            OnTapAnywhereDispose?.Dispose();
            OnTapAnywhereDispose = null;
            audioSource.clip = null;
            taskCompletionSource.TrySetResult();
        }
    }

    public void ActiveWithHandIcon(Button button, Action onComplete = null)
    {
        gameObject.SetActive(true);
        handIcon.gameObject.SetActive(true);
        interactionBlocker?.Activate();
        swiper?.SetInteractivity(false);
        frameThrottler.Enabled = false; //Disable the frame throttler so we can apply the correct fade

        Transform origParent = null;
        int origIndex = 0;
        //put button higher in the hierarchy to get above interaction blocker
        origParent = button.transform.parent;
        origIndex = button.transform.GetSiblingIndex();
        // SetParent keeps the world position by default, so the button stays in place on screen
        // while it moves above the blocker.
        button.transform.SetParent(transform);
        button.transform.SetAsLastSibling();
        // Sibling order sets draw order in UI, so the hand is drawn over the lifted button.
        handIcon.transform.SetAsLastSibling();
        // rect.center is in the button's local space, and TransformPoint turns it into a world
        // position. The hand therefore sits on the button's centre even when the pivot is
        // off-centre.
        Vector2 buttonPos = button.transform.GetComponent<RectTransform>().rect.center;
        Vector3 worldPos = button.transform.TransformPoint(buttonPos);
        handIcon.transform.position = worldPos;

        // First takes only the first click, so the restore runs once and the subscription then
        // ends.
        button.OnPointerClickAsObservable().First().Subscribe(x =>
        {
            gameObject.SetActive(false);
            handIcon.gameObject.SetActive(false);
            interactionBlocker?.Deactivate();
            swiper?.SetInteractivity(true);
            frameThrottler.Enabled = true;
            // Restores the original parent and sibling index so the button returns to its place in
            // the layout.
            button.transform.SetParent(origParent);
            button.transform.SetSiblingIndex(origIndex);
            onComplete?.Invoke();
        }).AddTo(this);
    }

    /// <summary>
    /// async void, so callers cannot await it; completion is reported only through onComplete after
    /// the button is clicked.
    /// </summary>
    public async void ActivateWithButton(Button button, string audioId, Action onComplete = null, bool hideAfterComplete = false, bool skippable = false)
    {
        // The sound step runs with its default hiding and callback; hiding is handled here
        // instead.
        await ActiveWithSound(audioId, skippable: skippable);
        if (hideAfterComplete)
        {
            gameObject.SetActive(false);
        }
        // ActiveWithHandIcon activates this object again, so the character view comes back for the
        // button step.
        ActiveWithHandIcon(button, () =>
        {
            onComplete?.Invoke();
            if (hideAfterComplete)
            {
                gameObject.SetActive(false);
            }
        });
    }

    /// <summary>
    /// Only the frame throttler is turned back on after the delay; the blocker and swiper stay as
    /// set until another call restores them.
    /// </summary>
    public async UniTask BlockAndDelay(float delay)
    {
        interactionBlocker?.Activate();
        swiper?.SetInteractivity(false);
        frameThrottler.Enabled = false;
        await UniTask.Delay(TimeSpan.FromSeconds(delay));
        frameThrottler.Enabled = true;
    }

    private async UniTask LoadAndPlayAudio(string audioId)
    {
        // The audioId becomes the reference hash with an .ogg extension. FirstOrDefault leaves the
        // clip null if the helper returns no clips.
        IPlayableEntry entry = new CharacterEntry()
        {
            AudioReference = new MelvoRio.CantWaitToLearn.Content.AudioReference()
            {
                hash = audioId,
                ext = ".ogg"
            }
        };
        audioSource.clip = (await audioHelper.GetAudioClipsForPlayableEntry(entry)).FirstOrDefault();
        audioSource.Play();
    }

    private void OnDestroy()
    {
        audioSource?.Stop();
        audioSource = null;
        // Turning the throttler back on here keeps it from staying off when the view is destroyed
        // mid-sequence.
        if (frameThrottler != null)
        {
            frameThrottler.Enabled = true;
        }
    }
}
