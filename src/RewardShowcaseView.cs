/*
 * Presents a reward object in a showcase. Show reparents the reward under this view, flies the
 * view from the reward's old position to its local origin, pops the holder in, scales the reward
 * to fit the showcase, and plays audio and particles. ShowStretched runs Show and then stretches
 * the reward and holder with elastic tweens. Hide and HideWithReward shrink the view away, and
 * only HideWithReward destroys the reward. While the view is enabled the injected FrameThrottler
 * is switched off, and Update spins the ray lines and tracks the reward while Hide runs.
 */
using UnityEngine;
using DG.Tweening;
using MelvoRio.CantWaitToLearn.Audio;
using UnityEngine.UI;
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using ALVERIX.Utils;
using Zenject;

public class RewardShowcaseView : MonoBehaviour
{
    [Inject]
    protected AudioController audioController;

    [Inject]
    protected FrameThrottler frameThrottler;

    [SerializeField]
    protected ParticleSystem myParticleSystem;
    
    [SerializeField]
    protected GameObject showcase;

    [SerializeField]
    protected GameObject showcaseLines;

    [SerializeField]
    public GameObject holder;

    [HideInInspector]
    public GameObject rewardGO;
    /// <summary>
    /// Set true only by Hide, and cleared when Hide completes and at the start of Show.
    /// </summary>
    private bool followRewardPosition = false;

    /// <summary>
    /// a and p are passed to DOTween as the amplitude and period of the OutElastic eases in
    /// ShowStretched.
    /// </summary>
    public float a = 0.1f;
    public float p = 1.14f;

    private Sequence particleSequence;

    private void OnEnable()
    {
        // The injected field can still be null here, and the guard then leaves throttling
        // unchanged.
        if (frameThrottler != null)
            frameThrottler.Enabled = false;
    }

    private void OnDisable()
    {
        if (frameThrottler != null)
            frameThrottler.Enabled = true;
    }

    /// <summary>
    /// Returns after t minus 0.2 seconds, when the scale-up tweens finish and before their punch
    /// effects end.
    /// </summary>
    public async UniTask Show(GameObject reward, float t = 0.76f, float period = -1, bool skipAnimation = false, bool isFruit = false)
    {
        transform.localScale = Vector3.one;
        rewardGO = reward;
        gameObject.SetActive(true);
        followRewardPosition = false;
        // Captured before reparenting so the animated path can start the view where the reward sat
        // on screen.
        Vector3 rewardStartPosition = rewardGO.transform.position;
        // Keeping the world position during the reparent and then zeroing localPosition puts the
        // reward on the view's origin.
        rewardGO.transform.SetParent(transform, true);
        rewardGO.transform.localPosition = Vector3.zero;

        if (!skipAnimation)
        {
            if (isFruit) audioController.PlayOneShot(AudioIds.Trumpet, 1f);
            else audioController.PlayOneShot(AudioIds.BadgeVictory, 1f);

            transform.position = rewardStartPosition;
            transform.DOKill();
            // With the default t of 0.76, the move takes 0.494 s, the holder grows for 0.56 s and
            // punches for 0.9 s, and the particles start at 0.16 s.
            transform.DOLocalMove(Vector3.zero, t * 0.65f).SetEase(Ease.OutSine);
            holder.transform.localScale = Vector3.zero;
            holder.transform.DOKill();
            var seq = DOTween.Sequence();
            seq.Append(holder.transform.DOScale(1f, t - 0.2f).SetEase(Ease.OutQuad));
            seq.Append(holder.transform.DOPunchScale(Vector3.one * 0.2f, 0.9f, 3, 0.7f));
            seq.Play();

            // play particle after badge animationt
            particleSequence = DOTween.Sequence();
            particleSequence.AppendInterval(t - 0.6f);
            particleSequence.AppendCallback(() =>
            {
                myParticleSystem.Play();
            });
            particleSequence.Play();
        }

        // Holder and reward are set to unit scale only while measuring, so the fit does not depend
        // on mid-tween scales; restoring them afterwards lets running tweens carry on.
        Vector3 holderScale = holder.transform.localScale;
        Vector3 rewardScale = rewardGO.transform.localScale;

        holder.transform.localScale = Vector3.one;
        rewardGO.transform.localScale = Vector3.one;

        float swidth = showcase.GetComponent<RectTransform>().rect.width * showcase.transform.lossyScale.x;
        float rwidth = rewardGO.GetComponent<RectTransform>().rect.width * rewardGO.transform.lossyScale.x;
        float sheight = showcase.GetComponent<RectTransform>().rect.height * showcase.transform.lossyScale.y;
        float rheight = rewardGO.GetComponent<RectTransform>().rect.height * rewardGO.transform.lossyScale.y;
        // A 400 by 300 showcase and a 100 by 100 reward give min(4, 3) × 0.41 = 1.23, so the
        // reward fills 41% of the tighter axis.
        float targetScale = Mathf.Min((swidth / rwidth), (sheight / rheight)) * 0.41f;
        holder.transform.localScale = holderScale;
        rewardGO.transform.localScale = rewardScale;

        if (!skipAnimation)
        {
            rewardGO.transform.DOKill();
            var sequence = DOTween.Sequence();
            sequence.Append(rewardGO.transform.DOScale(targetScale, t - 0.2f).SetEase(Ease.OutQuad));
            sequence.Append(rewardGO.transform.DOPunchScale(Vector3.one * 1, 0.9f, 3, 0.7f));
            sequence.Play();
        }
        else
        {
            // Without animation, a different sound plays and the reward jumps straight to its
            // fitted scale; the holder keeps its current scale.
            audioController.PlayOneShot(AudioIds.RewardAvailable, 1.0f);
            rewardGO.transform.localScale = new Vector3(targetScale, targetScale, targetScale);
        }

        // With t at 0.76 this waits 560 ms; the cast to int drops any fractional millisecond.
        await UniTask.Delay((int)((t - 0.2f) * 1000));
    }

    public async UniTask ShowStretched(GameObject reward, float t = 4, float period = -1)
    {
        // Show runs with its own defaults, so this method's t times only the stretch tweens below.
        await Show(reward);

        Vector3 holderScale = holder.transform.localScale;
        Vector3 rewardScale = rewardGO.transform.localScale;

        holder.transform.localScale = Vector3.one;
        rewardGO.transform.localScale = Vector3.one;
        float sheight = showcase.GetComponent<RectTransform>().rect.height * showcase.transform.lossyScale.y;
        float rheight = rewardGO.GetComponent<RectTransform>().rect.height * rewardGO.transform.lossyScale.y;

        // normalize height
        float targetScaleY = sheight / rheight * 0.29f;
        holder.transform.localScale = holderScale;
        rewardGO.transform.localScale = rewardScale;

        rewardGO.transform.DOKill();
        // The later SetEase call replaces the first, so this tween runs with OutElastic shaped by
        // a and p.
        await rewardGO.transform.DOScale(targetScaleY, t).SetEase(Ease.InOutSine).SetEase(Ease.OutElastic, a, p).ToUniTask();

        holder.transform.localScale = Vector3.one;
        rewardGO.transform.localScale = Vector3.one * targetScaleY;

        float swidth = showcase.GetComponent<RectTransform>().rect.width * showcase.transform.lossyScale.x * 0.38f;
        float rwidth = rewardGO.GetComponent<RectTransform>().rect.width * rewardGO.transform.lossyScale.x;

        // normalize width accordingly
        float targetScaleX = rwidth / swidth;
        holder.transform.localScale = holderScale;
        rewardGO.transform.localScale = rewardScale;

        // The holder restarts from zero on every axis, so it stays flat until the Y tween begins.
        holder.transform.localScale = Vector3.zero;
        holder.transform.DOKill();

        await holder.transform
            .DOScaleX(targetScaleX, t)
            .SetEase(Ease.OutElastic, a, p);

        // The tweens run one after another, each taking t, so the default t of 4 makes the stretch
        // last about 12 seconds after Show.
        await holder.transform
            .DOScaleY(targetScaleX * 0.5f, t)
            .SetEase(Ease.OutElastic, a, p);
    }

    public void HideRays()
    {
        showcaseLines.SetActive(false);
    }

    public void HideParticles()
    {
        myParticleSystem.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shrinks only the holder over 0.24 s and then deactivates the view; the reward stays parented
    /// under it.
    /// </summary>
    public async UniTask Hide()
    {
        followRewardPosition = true;

        await holder.transform.DOScale(0, 0.24f)
            .SetEase(Ease.InOutSine)
            .OnComplete(() =>
            {
                gameObject.SetActive(false);
                followRewardPosition = false;
            })
            .ToUniTask();
    }

    /// <summary>
    /// Not awaitable; it shrinks this whole view over 0.3 s and destroys the reward on completion,
    /// and Show later resets the view's scale to one.
    /// </summary>
    public void HideWithReward()
    {
        transform.DOScale(0, 0.3f)
            .SetEase(Ease.InOutSine)
            .OnComplete(() =>
            {
                // Destroy reward && hide
                gameObject.SetActive(false);
                Destroy(rewardGO);
            });
    }

    private void Update()
    {
        // Rotates by a fixed step each frame, so the spin speed follows the frame rate: 18 degrees
        // per second at 60 fps.
        showcaseLines.transform.Rotate(new Vector3(0f, 0f, -0.3f));

        if (followRewardPosition)
            transform.position = rewardGO.transform.position;
    }

    /// <summary>
    /// The rect's position is the first corner returned by GetWorldCorners, and its size is the
    /// local rect size times scale, so 100 by 50 with scale (2, 2) gives 200 by 100.
    /// </summary>
    public Rect GetWorldRect(RectTransform rt, Vector2 scale)
    {
        // Convert the rectangle to world corners and grab the top left
        Vector3[] corners = new Vector3[4];
        rt.GetWorldCorners(corners);
        Vector3 topLeft = corners[0];

        // Rescale the size appropriately based on the current Canvas scale
        Vector2 scaledSize = new Vector2(scale.x * rt.rect.size.x, scale.y * rt.rect.size.y);

        return new Rect(topLeft, scaledSize);
    }
}
