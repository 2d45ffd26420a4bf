/*
 * Keeps the edge collider's first and last points at the right and left edges of the canvas,
 * placing them at start and again whenever the canvas width changes.
 */
using UnityEngine;
using UniRx;
using System;

namespace MelvoRio.CantWaitToLearn.DownloadableContent
{
    public class Curve : MonoBehaviour
    {
        private float rectWidth = 1920;
        [SerializeField] private RectTransform canvasRect = default;
        [SerializeField] private EdgeCollider2D edgeCollider = default;

        private void Start()
        {
            rectWidth = canvasRect.rect.width;
            OnCanvasChanged();

            // Checks every frame; Approximately avoids redoing the work for float noise, and AddTo
            // ends the subscription when this component is destroyed.
            Observable.EveryUpdate().
                Where(_ => !Mathf.Approximately(canvasRect.rect.width, rectWidth)).
                Subscribe(_ =>
                {
                    rectWidth = canvasRect.rect.width;
                    OnCanvasChanged();
                })
                .AddTo(this);
        }

        private void OnCanvasChanged()
        {
            var halfRectWidth = rectWidth / 2;

            var points = edgeCollider.points;
            var startPoint = points[0];
            var endPoint = points[points.Length - 1];

            // Example: a width of 1920 puts the first point at x = 960 and the last at x = -960,
            // with their y values and all inner points unchanged.
            points[0] = new Vector2(halfRectWidth, startPoint.y);
            points[points.Length - 1] = new Vector2(-halfRectWidth, endPoint.y);

            edgeCollider.points = points;
        }
    }
}
