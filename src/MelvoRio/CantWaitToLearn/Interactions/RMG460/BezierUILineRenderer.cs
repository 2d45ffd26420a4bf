using BezierSolution;
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace MelvoRio.CantWaitToLearn.Interactions.RMG460
{
    /// <summary>
    /// Draws the part of a spline between the two normalized positions of SplineSampleRange on the line renderer beside it.
    /// </summary>
    public class BezierUILineRenderer : MonoBehaviour
    {
        [SerializeField] private BezierSpline spline;
        [SerializeField] private int samples = 50;
        private Vector2 splineSampleRange = new Vector2(0, 1);

        public Vector2 SplineSampleRange
        {
            get => splineSampleRange;
            set
            {
                splineSampleRange = value;
                var line = GetComponent<UILineRenderer>();
                if (line == null || spline == null) return;
                var points = new Vector2[samples + 1];
                for (var i = 0; i <= samples; i++)
                    points[i] = transform.InverseTransformPoint(spline.GetPoint(Mathf.Lerp(value.x, value.y, (float)i / samples)));
                line.Points = points;
            }
        }
    }
}
