/*
 * Shows a vertical marker line at a chart point's x position, sized up to the point's y, with the
 * value shown as a percentage; Hide deactivates the whole object.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChartSelectionController : MonoBehaviour
{
    [SerializeField] private RectTransform lineRect;
    [SerializeField] private TextMeshProUGUI valueLabel;

    public void ShowAt(Vector2 localPos, float value)
    {
        gameObject.SetActive(true);
        lineRect.anchoredPosition = new Vector2(localPos.x, 0);
        // Clamping to at least 2 keeps the line visible when y is zero or negative, e.g. y = -5
        // gives height 2.
        var height = Mathf.Max(2, localPos.y);
        lineRect.sizeDelta = new Vector2(lineRect.sizeDelta.x, height);
        valueLabel.text = $"{value}%";
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
