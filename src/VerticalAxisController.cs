/*
 * Rebuilds the value-axis labels on a fixed step, using the same at-least-0-to-100 range as
 * ChartData.GetPoints so that labels match point heights when the containers are the same height.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VerticalAxisController : MonoBehaviour
{
    [SerializeField] private RectTransform verticalContainer = null;
    [SerializeField] private int verticalStep = 20;
    [SerializeField] private VerticalLabel verticalLabelPrefab = null;

    public void Init(List<int> values, float margin)
    {
        var minVal = Mathf.Min(0, values.Min());
        var maxVal = Mathf.Max(100, values.Max());

        foreach (Transform child in verticalContainer)
        {
            Destroy(child.gameObject);
        }

        // Example: values up to 87 give a range of 0..100, so step 20 makes six labels, with 40
        // sitting at 0.4 of the height less margin. verticalStep must be positive for the loop to
        // end.
        for (var val = minVal; val <= maxVal; val += verticalStep)
        {
            var newItem = Instantiate(verticalLabelPrefab, verticalContainer);
            var yPos = (float)(val - minVal) / (float)(maxVal - minVal) * (verticalContainer.rect.height - margin);

            newItem.Init(val.ToString(), new Vector2(0f, yPos));
        }
    }
}
