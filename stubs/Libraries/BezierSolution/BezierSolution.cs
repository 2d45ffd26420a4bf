// Stand-in for BezierSolution (BezierSpline, BezierPoint): a spline made of the BezierPoint children of
// its GameObject, evaluated as cubic Bézier segments between consecutive points.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BezierSolution
{
    // An end point of the spline; its two control points are kept relative to its own transform.
    public class BezierPoint : MonoBehaviour
    {
        private Vector3 precedingLocal = new Vector3(-1f, 0f, 0f);
        private Vector3 followingLocal = new Vector3(1f, 0f, 0f);

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Vector3 localPosition { get => transform.localPosition; set => transform.localPosition = value; }

        public Vector3 precedingControlPointPosition
        {
            get => transform.TransformPoint(precedingLocal);
            set => precedingLocal = transform.InverseTransformPoint(value);
        }

        public Vector3 followingControlPointPosition
        {
            get => transform.TransformPoint(followingLocal);
            set => followingLocal = transform.InverseTransformPoint(value);
        }
    }

    public class BezierSpline : MonoBehaviour
    {
        // Whether the last point joins back to the first.
        public bool loop { get; set; }

        public int Count => Points().Count;
        public BezierPoint this[int index] => Points()[index];

        // Replaces the spline's points with `count` new child points (at least two).
        public void Initialize(int count)
        {
            if (count < 2) throw new ArgumentException("A spline needs at least two points.", nameof(count));
            foreach (var p in Points()) DestroyImmediate(p.gameObject);
            for (int i = 0; i < count; i++)
            {
                var go = new GameObject("Point" + i);
                go.transform.SetParent(transform, false);
                go.AddComponent<BezierPoint>();
            }
        }

        // The BezierPoint components on the direct children, in child order.
        private List<BezierPoint> Points()
        {
            var list = new List<BezierPoint>();
            for (int i = 0; i < transform.childCount; i++)
            {
                var p = transform.GetChild(i).GetComponent<BezierPoint>();
                if (p != null) list.Add(p);
            }
            return list;
        }

        public Vector3 GetPoint(float normalizedT) => Evaluate(Points(), normalizedT);

        // The point of the spline nearest to worldPos, and its normalized t: a sampled search
        // (`accuracy` samples per segment) refined around the best sample.
        public Vector3 FindNearestPointTo(Vector3 worldPos, out float normalizedT, float accuracy = 100f)
        {
            var points = Points();
            normalizedT = 0f;
            if (points.Count == 0) return Vector3.zero;
            if (points.Count == 1) return points[0].position;

            int samples = Math.Max(2, (int)Math.Ceiling(Math.Max(1f, accuracy) * Segments(points)));
            float step = 1f / samples, bestT = 0f, best = float.MaxValue;
            for (int i = 0; i <= samples; i++)
            {
                float t = i * step;
                float d = (Evaluate(points, t) - worldPos).sqrMagnitude;
                if (d < best) { best = d; bestT = t; }
            }

            // Golden-section refinement inside the neighbouring sample interval.
            float lo = Math.Max(0f, bestT - step), hi = Math.Min(1f, bestT + step);
            const float g = 0.618034f;
            float a = hi - g * (hi - lo), b = lo + g * (hi - lo);
            float da = (Evaluate(points, a) - worldPos).sqrMagnitude, db = (Evaluate(points, b) - worldPos).sqrMagnitude;
            for (int i = 0; i < 30; i++)
            {
                if (da < db) { hi = b; b = a; db = da; a = hi - g * (hi - lo); da = (Evaluate(points, a) - worldPos).sqrMagnitude; }
                else { lo = a; a = b; da = db; b = lo + g * (hi - lo); db = (Evaluate(points, b) - worldPos).sqrMagnitude; }
            }
            float refined = (lo + hi) * 0.5f;
            if ((Evaluate(points, refined) - worldPos).sqrMagnitude < best) bestT = refined;

            normalizedT = bestT;
            return Evaluate(points, bestT);
        }

        private int Segments(List<BezierPoint> points) => loop ? points.Count : points.Count - 1;

        private Vector3 Evaluate(List<BezierPoint> points, float normalizedT)
        {
            if (points.Count == 0) return Vector3.zero;
            if (points.Count == 1) return points[0].position;
            int segments = Segments(points);
            if (loop)
            {
                normalizedT %= 1f;
                if (normalizedT < 0f) normalizedT += 1f;
            }
            else normalizedT = Mathf.Clamp01(normalizedT);

            float scaled = normalizedT * segments;
            int index = Math.Min((int)scaled, segments - 1);
            float u = scaled - index;
            var start = points[index];
            var end = points[(index + 1) % points.Count];
            return Cubic(start.position, start.followingControlPointPosition, end.precedingControlPointPosition, end.position, u);
        }

        private static Vector3 Cubic(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float s = 1f - t;
            return s * s * s * p0 + 3f * s * s * t * p1 + 3f * s * t * t * p2 + t * t * t * p3;
        }
    }
}
