/*
 * Waits one frame, forces the book spread's layout to rebuild so its rect height is current,
 * copies that height onto the cover, and then fires OnDimensionsUpdated so listeners can react to
 * the new size.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class BookHeightAdjuster : MonoBehaviour
{
    [SerializeField] private RectTransform bookSpreadRect;
    [SerializeField] private RectTransform bookCoverRect;
    [SerializeField] private CanvasGroup spreadCanvasGroup;

    public UnityEvent OnDimensionsUpdated;

    private void Start() {
        StartCoroutine(UpdateBookCoverHeightAfterFrame());
    }

    private IEnumerator UpdateBookCoverHeightAfterFrame()
    {
        // Yielding null resumes on the next frame.
        yield return null;
        LayoutRebuilder.ForceRebuildLayoutImmediate(bookSpreadRect);
        SetHeight(bookCoverRect, bookSpreadRect.rect.height);
        OnDimensionsUpdated?.Invoke();
    }

    private void SetHeight(RectTransform rect, float height)
    {
        Vector2 size = rect.sizeDelta;
        size.y = height;
        rect.sizeDelta = size;
    }
}
