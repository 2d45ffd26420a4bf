/*
 * Draws the painted trail behind the draggable handle as it moves along a spline, and marks the
 * trail complete when the handle reaches the end. Init subscribes to the handle's drag events. On
 * each drag step it either shows the line sampled from the spline start to just behind the handle,
 * or hides the line while the handle is still near the start.
 */
using System.Linq;
using BezierSolution;
using Syvovo.InputUtils;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using MelvoRio.CantWaitToLearn.DragAndDrop;

namespace MelvoRio.CantWaitToLearn.Interactions.RMG460
{
    public class PaintTrail : MonoBehaviour
    {
        [SerializeField] private DraggableAlongBezierController draggableComponent;
        [SerializeField] private UnityEngine.UI.Extensions.UILineRenderer lineRenderer;
        [SerializeField] private BezierUILineRenderer bezierLineRenderer;

        [SerializeField] private float lineDrawingDistanceThreshold = 10;
        public IReactiveProperty<bool> IsCompletedRX { get; } = new ReactiveProperty<bool>();

        /// <summary>
        /// The trail stops this far in T behind the handle. For example, at T 0.50 the line covers
        /// 0 to 0.45, and the line only shows once T exceeds 0.06.
        /// </summary>
        private float deltaNormalizedT = -0.05f;

        [SerializeField] private Color drawColor;
        
        public void Init(BezierSpline spline)
        {
            lineRenderer.color = drawColor;
            lineRenderer.transform.localPosition = draggableComponent.transform.localPosition;
            var prevPos = (Vector2)draggableComponent.transform.localPosition;
            
            // Only drag steps are handled, and none once the trail is complete.
            draggableComponent.OnDragEventRX.Where(x=>
            {
                if (x == DragEventType.OnDrag)
                {
                    return !IsCompletedRX.Value;
                }

                return false;
            }).Subscribe(x =>
            {
                if (draggableComponent.CurrentNormalizedT + deltaNormalizedT > 0.01f)
                {
                    lineRenderer.enabled = true;
                    lineRenderer.GetComponent<BezierUILineRenderer>().SplineSampleRange =
                        new Vector2(0, draggableComponent.CurrentNormalizedT + deltaNormalizedT);
                    lineRenderer.Points = lineRenderer.Points.ToArray();

                    // Reaching T 0.99 completes the trail, turns off the bezier line renderer and
                    // hides the handle.
                    if (draggableComponent.CurrentNormalizedT >= 0.99f)
                    {
                        IsCompletedRX.Value = true;
                        bezierLineRenderer.enabled = false;
                        draggableComponent.gameObject.SetActive(false);
                    }
                }
                else
                {
                    lineRenderer.Points = new Vector2[0];
                    lineRenderer.enabled = false;
                }

                prevPos = (Vector2)draggableComponent.transform.localPosition;
            }).AddTo(this);
        }
    }
}
