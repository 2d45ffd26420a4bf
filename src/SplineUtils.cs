/*
 * Smooths a polyline with uniform Catmull-Rom curves and treats points at or below y 0.0001 as
 * breaks. The input is split into runs of raised points, and each run is smoothed on its own
 * before the results are appended to one list. Null input, fewer than two points and runs of a
 * single point all yield nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class SplineUtils
{
    public static List<Vector2> CatmullRomSpline(List<Vector2> points, int subdivisions = 8)
    {
        List<Vector2> smoothed = new List<Vector2>();
        if(points == null)
        {
            return smoothed;
        }

        if (points.Count < 2)
        {
            return smoothed;
        }
        
        List<Vector2> segment = new List<Vector2>();

        void ProcessSegment()
        {
            if (segment.Count < 2)
            {
                return;
            }

            for (int i = 0; i < segment.Count - 1; i++)
            {
                // Missing neighbours at the ends of a run reuse the end point itself, so the curve
                // starts and ends exactly on the data.
                var p0 = (i - 1 >= 0) ? segment[i - 1] : segment[i];
                var p1 = segment[i];
                var p2 = segment[i + 1];
                var p3 = (i + 2 < segment.Count) ? segment[i + 2] : segment[i + 1];

                // Each pair gives subdivisions+1 samples with t from 0 to 1 inclusive, so shared
                // points repeat. A 3-point run with 8 subdivisions yields 2*9+1=19 points,
                // counting the final add.
                for (int j = 0; j <= subdivisions; j++)
                {
                    float t = j / (float)subdivisions;
                    smoothed.Add(CatmullRom(p0, p1, p2, p3, t));
                }
            }

            smoothed.Add(segment[segment.Count - 1]);
        }
        
        for (int i = 0; i < points.Count; i++)
        {
            if (points[i].y <= 0.0001f)
            {
                ProcessSegment();
                segment.Clear();
                continue;
            }

            segment.Add(points[i]);
        }
        
        ProcessSegment();

        return smoothed;
    }

    private static Vector2 CatmullRom(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t)
    {
        float t2 = t * t;
        float t3 = t2 * t;

        // Returns p1 at t 0 and p2 at t 1, so the curve passes through both.
        return 0.5f * (
            (2f * p1) +
            (-p0 + p2) * t +
            (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 +
            (-p0 + 3f * p1 - 3f * p2 + p3) * t3
        );
    }
}
