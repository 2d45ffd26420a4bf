/*
 * Holds a chart's axis labels and integer values and turns them into point positions scaled into a
 * fixed-height area, with one point per index present in both lists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ChartData
{
    public List<string> Horizontal { get; }
    public List<int> Vertical { get; }

    public ChartData(List<string> horizontal, List<int> vertical)
    {
        Horizontal = horizontal;
        Vertical = vertical;
    }

    public List<Vector2> GetPoints(float horizontalStep, float verticalHeight)
    {
        var points = new List<Vector2>();
        // The scale always spans at least 0 to 100. Values [20, 150] give 0..150, so 20 maps to
        // 20/150 of verticalHeight, and an empty Vertical makes Min throw.
        var minVal = Mathf.Min(0, Vertical.Min());
        var maxVal = Mathf.Max(100, Vertical.Max());

        for (var i = 0; i < Horizontal.Count; i++)
        {
            if (i < Vertical.Count)
            {
                var x = i * horizontalStep;
                var y = (Vertical[i] - minVal) / (float)(maxVal - minVal) * verticalHeight;
                points.Add(new Vector2(x, y));
            }
        }

        return points;
    }
}
