// Stand-in for Unity UI Extensions' UILineRenderer (namespace UnityEngine.UI.Extensions): a UI graphic
// drawing a polyline through Points (local coordinates), one quad of LineThickness per segment.
using System;

namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        private Vector2[] points = Array.Empty<Vector2>();
        private float lineThickness = 2f;

        // Assigning the points (even a copy of the same ones) rebuilds the line.
        public Vector2[] Points
        {
            get => points;
            set { points = value ?? Array.Empty<Vector2>(); SetVerticesDirty(); }
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Color32 c = color;
            float half = lineThickness * 0.5f;
            for (int i = 0; i + 1 < points.Length; i++)
            {
                var a = points[i];
                var b = points[i + 1];
                var dir = b - a;
                if (dir.sqrMagnitude < 1e-12f) continue;
                dir.Normalize();
                var normal = new Vector2(-dir.y, dir.x) * half;
                int start = vh.currentVertCount;
                vh.AddVert(a - normal, c, new Vector2(0, 0));
                vh.AddVert(a + normal, c, new Vector2(0, 1));
                vh.AddVert(b + normal, c, new Vector2(1, 1));
                vh.AddVert(b - normal, c, new Vector2(1, 0));
                vh.AddTriangle(start, start + 1, start + 2);
                vh.AddTriangle(start + 2, start + 3, start);
            }
        }
    }
}
