/*
 * Animates a hand pointer over a target. Start builds one endless tap sequence. Show scales the
 * icon in from zero at a point and then plays that sequence. Hide scales the icon out, deactivates
 * it and pauses the sequence. ShowGameObject passes Show the world position of a UI element's rect
 * centre.
 */
using DG.Tweening;
using UnityEngine;

public class HandIcon : MonoBehaviour
{
    /// <summary>
    /// Lifts the icon above the shown point. It is also the press-down and lift distance of each
    /// tap, and those two moves cancel out, so every loop ends where it began.
    /// </summary>
    private float offsetY = 30;

    private Sequence sequenceTap;

    private void Start()
    {
        sequenceTap = DOTween.Sequence();

        // stamp volledige normale grootte
        sequenceTap.Append(transform.DOScaleY(0.9f, 0.1f).SetEase(Ease.Linear));
        sequenceTap.Join(transform.DOScaleX(1.2f, 0.1f).SetEase(Ease.Linear));
        sequenceTap.Join(transform.DORotate(new Vector3(0f, 0f, 8f), 0.15f).SetEase(Ease.OutQuad));

        // stamp comprimeren
        sequenceTap.Append(transform.DOScaleY(0.49f, 0.15f).SetEase(Ease.Linear));
        sequenceTap.Join(transform.DOScaleX(0.91f, 0.05f).SetEase(Ease.Linear));
        sequenceTap.Join(transform.DOLocalMoveY(-offsetY, 0.05f).SetEase(Ease.Linear).SetRelative());

        // tap ua
        sequenceTap.Append(transform.DOScale(1f, 0.5f).SetEase(Ease.OutQuart));
        sequenceTap.Join(transform.DORotate(Vector3.zero, 0.2f).SetEase(Ease.InQuad));
        sequenceTap.Join(transform.DOLocalMoveY(offsetY, 0.2f).SetEase(Ease.Linear).SetRelative());

        sequenceTap.AppendInterval(0.7f);
        sequenceTap.SetLoops(-1);
        sequenceTap.SetLink(gameObject);
    }

    public void Show(Vector2 point)
    {
        transform.localScale = Vector3.zero;
        // A point at (100, 200) puts the icon at (100, 230), keeping its current z.
        transform.position = new Vector3(point.x, (point.y + offsetY), transform.position.z);
        gameObject.SetActive(true);

        Sequence sequence = DOTween.Sequence();
        sequence.Append(transform.DOScale(1f, 0.3f).SetEase(Ease.OutQuad));
        sequence.AppendCallback(() =>
        {
            sequenceTap.Play();
        });
    }

    public void Hide()
    {
        Sequence sequence = DOTween.Sequence();
        sequence.Append(transform.DOScale(0, 0.14f).SetEase(Ease.InQuad));
        sequence.AppendCallback(() =>
        {
            gameObject.SetActive(false);
            sequenceTap.Pause();
        });
    }

    public void ShowGameObject(GameObject gameObject)
    {
        // The rect centre is in the element's local space, and TransformPoint converts it to the
        // world space that Show works in.
        var pivotPosition = gameObject.GetComponent<RectTransform>().rect.center;
        var worldPosition = gameObject.transform.TransformPoint(new Vector3(pivotPosition.x, pivotPosition.y, 0f));
        Show(worldPosition);
    }

    public bool IsActive()
    {
        return gameObject.activeSelf;
    }
}
