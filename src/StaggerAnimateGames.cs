/*
 * Reveals a set of UI elements one after another, either by growing them to full scale or by
 * fading them in. OnEnable uses the object's children when no elements were assigned and can start
 * the reveal at once. StartAnimationCoRoutine hides each element first, then a coroutine queues
 * each reveal tween into one sequence, waiting staggerTime between elements.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class StaggerAnimateGames : MonoBehaviour
{
    public RectTransform[] rect;
    float endYPos = 0;
    public float duration = 1f;
    public float startingScale = 0.5f;
    public float staggerTime = .2f;
    public bool animateOnStart = false;
    public bool animateTransparency = false;
    Image image;

    void Start()
    {
    }

    void OnEnable()
    {
        if(rect.Length == 0)
        {
            // Only reached when no elements were assigned in the inspector.
            rect = new RectTransform[gameObject.transform.childCount];

            for (int i = 0; i < transform.childCount; i++)
            {
                rect[i] = gameObject.transform.GetChild(i).GetComponent<RectTransform>();
            }
        }

        if(animateOnStart)
        {
            this.StartAnimationCoRoutine();
        }
    }

    public void StartAnimationCoRoutine()
    {
        for (int i = 0; i < rect.Length; i++)
        {
            if(!animateTransparency)
            {
                rect[i].gameObject.SetActive(false);
                // The shrink to startingScale is tweened over duration rather than applied at
                // once.
                rect[i].transform.DOScale(new Vector3(startingScale, startingScale, startingScale), duration);
            }
            else
            {
                image = rect[i].gameObject.GetComponent<Image>();
                image.color = new Color(image.color.r, image.color.g, image.color.b, 0);
            }
        }

        StartCoroutine(PlayAnimation());
    }

    IEnumerator PlayAnimation()
    {
        Sequence mySequence = DOTween.Sequence();

        for (int i = 0; i < rect.Length; i++)
        {
            if(animateTransparency)
            {
                image = rect[i].gameObject.GetComponent<Image>();
                
                mySequence.Append(image.DOColor(new Color(image.color.r, image.color.g, image.color.b, 1), duration));
            }
            else
            {
                rect[i].gameObject.SetActive(true);
                mySequence.Append(rect[i].DOScale(new Vector3(1, 1, 1), duration));
            }
            
            // With five elements and staggerTime 0.2, the tweens are queued at 0, 0.2, 0.4, 0.6
            // and 0.8 seconds, and Append places each one after the previous tween in the
            // sequence.
            yield return new WaitForSeconds(staggerTime);
        }
    }
}
