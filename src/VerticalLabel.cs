/*
 * Shows one axis label with the configured suffix appended and places it at an anchored position;
 * the text is skipped when no label is assigned, but the position is always set.
 */
using TMPro;
using UnityEngine;

public class VerticalLabel : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI label = null;
    [SerializeField] private string suffix = " %";
    [SerializeField] private RectTransform rect = null;

    public void Init(string text, Vector2 pos)
    {
        if (label != null)
        {
            label.text = text + suffix;
        }
        
        rect.anchoredPosition = pos;
    }
}
