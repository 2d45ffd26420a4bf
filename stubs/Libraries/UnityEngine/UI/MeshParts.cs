// Stand-in for the parts of the Unity engine's Mesh and UnityEngine.Rendering that UI graphics use (a mesh set
// on a CanvasRenderer, a UI material's stencil comparison): the mesh keeps its arrays; nothing is drawn.
using System;

namespace UnityEngine
{
    public partial class Mesh
    {
        private Vector3[] meshVertices = Array.Empty<Vector3>();
        private Color[] meshColors = Array.Empty<Color>();
        private int[] meshTriangles = Array.Empty<int>();
        private Vector2[] meshUv = Array.Empty<Vector2>();

        public Vector3[] vertices { get => (Vector3[])meshVertices.Clone(); set => meshVertices = (Vector3[])(value ?? Array.Empty<Vector3>()).Clone(); }
        public Color[] colors { get => (Color[])meshColors.Clone(); set => meshColors = (Color[])(value ?? Array.Empty<Color>()).Clone(); }
        public int[] triangles { get => (int[])meshTriangles.Clone(); set => meshTriangles = (int[])(value ?? Array.Empty<int>()).Clone(); }
        public int vertexCount => meshVertices.Length;
        public Bounds bounds { get; set; }

        public void Clear() { meshVertices = Array.Empty<Vector3>(); meshColors = Array.Empty<Color>(); meshTriangles = Array.Empty<int>(); meshUv = Array.Empty<Vector2>(); }
        public void Clear(bool keepVertexLayout) => Clear();
        public void MarkDynamic() { }

        public void RecalculateBounds()
        {
            if (meshVertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(meshVertices[0], Vector3.zero);
            foreach (var v in meshVertices) b.Encapsulate(v);
            bounds = b;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum CompareFunction { Disabled = 0, Never = 1, Less = 2, Equal = 3, LessEqual = 4, Greater = 5, NotEqual = 6, GreaterEqual = 7, Always = 8 }
}
