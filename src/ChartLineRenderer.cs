/*
 * Draws a chart as a custom UI mesh. Init smooths the input points through
 * SplineUtils.CatmullRomSpline, UpdateVisibleItems copies a window of those points, and UpdateMesh
 * builds two quads per segment: a thick line and a gradient fill down to y = 0. The mesh is
 * created once and handed straight to the CanvasRenderer. It is re-applied before each canvas
 * render and destroyed with the component, while the Graphic's own geometry stays empty. Nothing
 * is drawn until Init succeeds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

    [RequireComponent(typeof(CanvasRenderer))]
    public class ChartLineRenderer : MaskableGraphic
    {
        [SerializeField] private float lineWidth = 4f;
        /// <summary>
        /// Passed to the spline and also used to size the window and to scale the index passed to
        /// UpdateVisibleItems into a smoothed-point position.
        /// </summary>
        [SerializeField] private int subdivisions = 10;
        /// <summary>
        /// A segment whose x step is larger than this is left out, so both the line and the fill
        /// break there.
        /// </summary>
        [SerializeField] private int horizontalGapThreshold = 50;
        [SerializeField] private Color lineColor = Color.cyan;
        /// <summary>
        /// The top colour sits at the line's lower edge and the bottom colour at y = 0, and the two
        /// blend vertically across the fill.
        /// </summary>
        [SerializeField] private Color fillColorTop = Color.yellow;
        [SerializeField] private Color fillColorBottom = Color.white;

        /// <summary>
        /// The window of smoothed points currently drawn, which UpdateVisibleItems rewrites on each
        /// call.
        /// </summary>
        [SerializeField] private List<Vector2> _visiblePoints = new();
        private List<Vector2> _processedPts;
        private int _poolSize;

        private Mesh _mesh;
        private float _halfWidth;
        /// <summary>
        /// Each segment is lengthened by this much at both ends, so neighbouring quads overlap at
        /// the joints and no gap shows at bends.
        /// </summary>
        private float _segmentOffset = 1f;
        private bool _initialized;

        protected override void Awake()
        {
            base.Awake();
            CreateMeshIfNeeded();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // The handler is added here and removed in OnDisable, so a disabled component gets no
            // callbacks from the static event.
            CreateMeshIfNeeded();

            // Подписка на перерисовку
            Canvas.willRenderCanvases += OnWillRenderCanvases;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // Отписка
            Canvas.willRenderCanvases -= OnWillRenderCanvases;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (_mesh != null)
            {
                // A Mesh made with new is not freed with the component, so it is destroyed here.
                DestroyImmediate(_mesh);
                _mesh = null;
            }
        }

        private void CreateMeshIfNeeded()
        {
            if (_mesh == null)
            {
                _mesh = new Mesh { name = "ChartLineMesh" };
                // Marked dynamic because it is rebuilt on every window change.
                _mesh.MarkDynamic();

                // Устанавливаем меш в CanvasRenderer
                canvasRenderer.SetMesh(_mesh);
            }
        }

        public void Init(List<Vector2> points, int poolSize)
        {
            // The flag is cleared first, so an Init that fails on too few points leaves the
            // renderer idle.
            _initialized = false;
            // The window size is counted in smoothed points. For example, a poolSize of 5 with 10
            // subdivisions allows up to 60 points, capped at the smoothed count.
            _processedPts = SplineUtils.CatmullRomSpline(points, subdivisions);

            // Из-за сплайна, видимых точек должно быть больше!
            _poolSize = Mathf.Min(_processedPts.Count, (poolSize + 1) * subdivisions);

            if (_processedPts == null || _processedPts.Count < 2)
                return;

            _halfWidth = lineWidth * 0.5f;
            _initialized = true;

            UpdateVisibleItems(0);            
        }

        public void UpdateVisibleItems(int newIndex)
        {
            if (!_initialized || _processedPts == null)
                return;

            // With 10 subdivisions, newIndex 3 gives pos 33 and lastIndex 33 + _poolSize. The
            // clamps keep at least two points, since pos ≤ Count − 2 and lastIndex ≥ pos + 1.
            var pos = newIndex * (subdivisions + 1);
            var lastIndex = pos + _poolSize;
            pos = Mathf.Clamp(pos, 0, _processedPts.Count - 2);
            lastIndex = Mathf.Clamp(lastIndex, pos + 1, _processedPts.Count -1);
            _visiblePoints.Clear();

            for (var i = pos; i <= lastIndex; i++)
            {
                _visiblePoints.Add(_processedPts[i]);
            }

            UpdateMesh();
        }

        private void UpdateMesh()
        {
            if (!_initialized || _visiblePoints.Count < 2)
                return;

            int segments = _visiblePoints.Count - 1;
            // Each segment gets 4 vertices and 6 indices for the line quad, and the same again for
            // the fill quad.
            int vertCount = segments * 8;
            int triCount = segments * 12;

            // The arrays are sized for every segment. Slots of skipped segments stay zero at the
            // end, so their triangles all index vertex 0 and have no area.
            var vertices = new Vector3[vertCount];
            var colors = new Color[vertCount];
            var triangles = new int[triCount];

            int v = 0;
            int t = 0;

            for (int i = 0; i < segments; i++)
            {
                // Segments that start at y = 0 are skipped, and so are segments past the
                // horizontal gap threshold below.
                if (_visiblePoints[i].y == 0)
                    continue;

                var a = _visiblePoints[i];
                var b = _visiblePoints[i + 1];

                // Проверяем горизонтальный разрыв
                if ((b.x - a.x) > horizontalGapThreshold)
                    continue; // пропускаем сегмент полностью

                var dir = (b - a).normalized;
                // The perpendicular is scaled to half the width. A horizontal segment with dir
                // (1,0) gets (0, halfWidth), so the line spans halfWidth above and below.
                var normal = new Vector2(-dir.y, dir.x) * _halfWidth;

                Vector2 aExt = a - dir * _segmentOffset;
                Vector2 bExt = b + dir * _segmentOffset;

                // Линия
                vertices[v] = aExt + normal;
                vertices[v + 1] = aExt - normal;
                vertices[v + 2] = bExt + normal;
                vertices[v + 3] = bExt - normal;

                // Заливка
                vertices[v + 4] = aExt - normal;
                // The fill's top edge reuses the line's lower edge, and its bottom edge drops to y
                // = 0 at the segment's unextended x.
                vertices[v + 5] = new Vector2(a.x, 0);
                vertices[v + 6] = bExt - normal;
                vertices[v + 7] = new Vector2(b.x, 0);

                // Линия
                colors[v] = lineColor;
                colors[v + 1] = lineColor;
                colors[v + 2] = lineColor;
                colors[v + 3] = lineColor;
                // Заливка
                colors[v + 4] = fillColorTop;
                colors[v + 5] = fillColorBottom;
                colors[v + 6] = fillColorTop;
                colors[v + 7] = fillColorBottom;

                // Линия
                triangles[t] = v;
                triangles[t + 1] = v + 2;
                triangles[t + 2] = v + 1;

                triangles[t + 3] = v + 2;
                triangles[t + 4] = v + 3;
                triangles[t + 5] = v + 1;

                // Заливка
                triangles[t + 6] = v + 4;
                triangles[t + 7] = v + 6;
                triangles[t + 8] = v + 5;

                triangles[t + 9] = v + 6;
                triangles[t + 10] = v + 7;
                triangles[t + 11] = v + 5;

                v += 8;
                t += 12;
            }

            // Clearing first drops the old triangle indices before a vertex array of a different
            // size is assigned.
            _mesh.Clear();
            _mesh.vertices = vertices;
            _mesh.colors = colors;
            _mesh.triangles = triangles;
            _mesh.RecalculateBounds();

            // Применяем меш сразу
            canvasRenderer.SetMesh(_mesh);
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // Очищаем, чтобы UI не рисовал дефолтный квадрат первого сегмента
            vh.Clear();
        }

        /// <summary>
        /// Re-applies the built mesh just before each canvas render, but only once Init has
        /// succeeded and the mesh has vertices.
        /// </summary>
        private void OnWillRenderCanvases()
        {
            // Применяем меш ТОЛЬКО тогда когда Canvas будет перерисовывать UI
            if (_initialized && _mesh != null && _mesh.vertexCount > 0)
            {
                canvasRenderer.SetMesh(_mesh);
            }
        }
    }
