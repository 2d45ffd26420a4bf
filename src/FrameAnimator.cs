/*
 * Plays a frame animation on this object's Image by swapping its sprite at a fixed interval inside
 * a coroutine. It steps forwards through lineSprite, or backwards when inverseAnimation is set.
 * OnEnable caches the Image and starts a loop, and Start restarts it when playOnStart is set. The
 * loop, pause and deactivateAfterPlay flags decide whether the sequence repeats, hides between
 * passes, or stops after one pass and switches off parentGameObject.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FrameAnimator : MonoBehaviour
{
    private Image linesImage;

    public Sprite[] lineSprite;

    /// <summary>
    /// Seconds each sprite stays shown; with 3 sprites and 0.15 a pass takes 0.45 seconds.
    /// </summary>
    public float animDuration = 0.15f;

    public bool loop = true;

    public bool deactivateAfterPlay;

    /// <summary>
    /// Used only by the forward loop: after the last sprite the image is hidden for pauseDuration
    /// seconds, then shown again.
    /// </summary>
    public bool pause;

    public float pauseDuration;

    public bool playOnStart;

    public GameObject parentGameObject;

    [HideInInspector]
    public bool inverseAnimation;

    private void Start()
    {
        if (!playOnStart)
        {
            return;
        }

        StopAllCoroutines();
        if (!inverseAnimation)
        {
            StartCoroutine(LinesLoop());
        }
        else
        {
            StartCoroutine(InverseLoop());
        }
    }

    /// <summary>
    /// Starts a coroutine on every enable; with playOnStart, Start stops it and starts its own, so
    /// only one loop runs.
    /// </summary>
    private void OnEnable()
    {
        linesImage = GetComponent<Image>();
        linesImage.enabled = true;
        // Falls back to this object so deactivateAfterPlay has a target. Enabling comes before Start,
        // so the loops always have one.
        if (parentGameObject == null)
        {
            parentGameObject = gameObject;
        }

        if (!inverseAnimation)
        {
            StartCoroutine(LinesLoop());
        }
        else
        {
            StartCoroutine(InverseLoop());
        }
    }

    private IEnumerator LinesLoop()
    {
        // Reactivates the image's own object in case an earlier pass switched it off.
        if (linesImage != null && !linesImage.gameObject.activeSelf)
        {
            linesImage.gameObject.SetActive(true);
        }

        if (linesImage == null || lineSprite.Length == 0)
        {
            yield break;
        }

        // Runs until the last frame of a non-looping pass clears the flag; an empty sprite array
        // ends the coroutine above.
        for (bool looping = true; looping;)
        {
            for (int i = 0; i < lineSprite.Length; i++)
            {
                linesImage.sprite = lineSprite[i];
                yield return new WaitForSeconds(animDuration);
                // Checked after the wait, so the final sprite stays on screen for a full
                // animDuration before the image is hidden.
                if (!loop && i == lineSprite.Length - 1)
                {
                    looping = false;
                    linesImage.enabled = false;
                    if (deactivateAfterPlay)
                    {
                        parentGameObject.SetActive(value: false);
                    }
                }

                if (pause && i == lineSprite.Length - 1)
                {
                    linesImage.enabled = false;
                    yield return new WaitForSeconds(pauseDuration);
                    linesImage.enabled = true;
                }
            }
        }
    }

    private IEnumerator InverseLoop()
    {
        if (linesImage != null && !linesImage.gameObject.activeSelf)
        {
            linesImage.gameObject.SetActive(true);
        }

        if (linesImage == null || lineSprite.Length == 0)
        {
            yield break;
        }

        for (bool looping = true; looping;)
        {
            // The post-decrement visits indices Length-1 down to 0; with 3 sprites that is 2, 1,
            // 0.
            int i = lineSprite.Length;
            while (i-- > 0)
            {
                linesImage.sprite = lineSprite[i];
                yield return new WaitForSeconds(animDuration);
                // Unlike the forward loop, ending here leaves the image enabled and has no pause
                // step.
                if (!loop && i == 0)
                {
                    looping = false;
                    if (deactivateAfterPlay)
                    {
                        parentGameObject.SetActive(value: false);
                    }
                }
            }
        }
    }
}
