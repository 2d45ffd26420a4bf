/*
 * One stroke of a letter to trace. AssignDraggable points the shared draggable handle and the
 * paint trail at this stroke's spline. IsCompletedRX turns true once the trail reports completion.
 * Circle markers can be spread along the spline and removed again.
 */
using System.Collections.Generic;
using BezierSolution;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace MelvoRio.CantWaitToLearn.Interactions.RMG460
{
    /// <summary>
    /// One stroke of a traceable letter: the shared handle is dragged along its spline, painting its trail.
    /// </summary>
    public class TraceableLetterPart : MonoBehaviour
    {
        [SerializeField] private BezierSpline spline;
        [SerializeField] private PaintTrail paintTrail;
        [SerializeField] private Image strokeImage;
        [SerializeField] private bool nextLetterPartIsJoined;
        [SerializeField] private int circlesAlongPath = 5;

        private readonly List<GameObject> circles = new List<GameObject>();

        public IReactiveProperty<bool> IsCompletedRX { get; } = new ReactiveProperty<bool>();
        public bool NextLetterPartIsJoined => nextLetterPartIsJoined;

        public void AssignDraggable(DraggableAlongBezierController draggable)
        {
            draggable.SetBezierToDragAlong(spline);
            paintTrail.Init(spline);
            // Only true values pass, and the subscription is disposed together with this
            // component; calling this twice adds a second subscription.
            paintTrail.IsCompletedRX.Where(x => x).Subscribe(_ => IsCompletedRX.Value = true).AddTo(this);
        }

        public void SetColor(Color color)
        {
            strokeImage.color = color;
        }

        public void ShowCirclesAlongPath(GameObject circlePrefab)
        {
            for (var i = 1; i <= circlesAlongPath; i++)
            {
                var circle = Instantiate(circlePrefab, transform);
                // Dividing by circlesAlongPath + 1 keeps the markers off the ends: with 5 circles
                // they sit at 1/6 through 5/6 of the spline.
                circle.transform.position = spline.GetPoint((float)i / (circlesAlongPath + 1));
                circle.SetActive(true);
                circles.Add(circle);
            }
        }

        public void HideCirclesAlongPath()
        {
            circles.ForEach(Destroy);
            circles.Clear();
        }
    }
}
