// Stand-in for Unity UI's graphics (Graphic, MaskableGraphic, Image, Text), their mesh
// (VertexHelper, UIVertex, BaseMeshEffect, Shadow, Outline) and the canvas rebuild registry. Nothing is
// drawn: colours, sprites and texts are kept; a dirty graphic's mesh is rebuilt (OnPopulateMesh, then the
// mesh modifiers) once a frame, as the canvas update does; CrossFadeColor fades the
// CanvasRenderer's colour over virtual time.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Enabling or changing a graphic marks its vertices, material or layout dirty and queues it in
    /// CanvasUpdateRegistry. PerformUpdate then runs the queued layout rebuilds, ordered by depth,
    /// followed by the PreRender-phase rebuilds, in which Graphic.Rebuild regenerates geometry and
    /// material. Geometry runs OnPopulateMesh into a VertexHelper and then each IMeshModifier that
    /// is not a disabled behaviour, such as Shadow or Outline, which rewrite the triangle stream.
    /// Fades holds CrossFadeColor transitions and advances them in EngineLoop's PostUpdate.
    /// </summary>
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum HorizontalWrapMode { Wrap, Overflow }

    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector4 uv0, uv1, uv2, uv3;
        public static UIVertex simpleVert = new UIVertex { normal = Vector3.back, tangent = new Vector4(1, 0, 0, -1), color = new Color32(255, 255, 255, 255) };
    }
}

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

    public interface ICanvasElement
    {
        void Rebuild(CanvasUpdate executing);
        Transform transform { get; }
        void LayoutComplete();
        void GraphicUpdateComplete();
        bool IsDestroyed();
    }

    public interface IMeshModifier { void ModifyMesh(VertexHelper verts); }
    public interface IMaterialModifier { Material GetModifiedMaterial(Material baseMaterial); }
    public interface IMaskable { void RecalculateMasking(); }
    public interface IClippable { GameObject gameObject { get; } RectTransform rectTransform { get; } void RecalculateClipping(); void Cullable(Rect clipRect, bool validRect); void SetClipRect(Rect value, bool validRect); }
    public interface ICanvasRaycastFilter { bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera); }

    // Layout then graphic rebuilds of the elements marked dirty, run at the canvas update of each frame.
    public class CanvasUpdateRegistry
    {
        private static readonly CanvasUpdateRegistry registry = new CanvasUpdateRegistry();
        private readonly List<ICanvasElement> layoutQueue = new List<ICanvasElement>();
        private readonly List<ICanvasElement> graphicQueue = new List<ICanvasElement>();
        private readonly HashSet<ICanvasElement> graphicSet = new HashSet<ICanvasElement>();
        private bool rebuildingLayout, rebuildingGraphics;

        static CanvasUpdateRegistry()
        {
            EngineLoop.ResetHooks += () => { registry.layoutQueue.Clear(); registry.graphicQueue.Clear(); registry.graphicSet.Clear(); };
        }

        public static bool TryRegisterCanvasElementForLayoutRebuild(ICanvasElement element)
        {
            Canvas.EnsureHooked();
            if (element == null || registry.rebuildingLayout || registry.layoutQueue.Contains(element)) return false;
            registry.layoutQueue.Add(element);
            return true;
        }

        public static void RegisterCanvasElementForGraphicRebuild(ICanvasElement element) => TryRegisterCanvasElementForGraphicRebuild(element);
        public static bool TryRegisterCanvasElementForGraphicRebuild(ICanvasElement element)
        {
            Canvas.EnsureHooked();
            if (element == null || registry.rebuildingGraphics || !registry.graphicSet.Add(element)) return false;
            registry.graphicQueue.Add(element);
            return true;
        }

        public static void UnRegisterCanvasElementForRebuild(ICanvasElement element)
        {
            registry.layoutQueue.Remove(element);
            if (registry.graphicSet.Remove(element)) registry.graphicQueue.Remove(element);
        }

        private static bool Alive(ICanvasElement e) => e != null && !e.IsDestroyed();

        private static void Run(ICanvasElement e, CanvasUpdate u)
        {
            try { e.Rebuild(u); } catch (Exception ex) { Debug.LogException(ex, e as Object); }
        }

        internal static void PerformUpdate()
        {
            var r = registry;
            LayoutGroup.MarkChangedGroups();
            if (r.layoutQueue.Count > 0)
            {
                r.rebuildingLayout = true;
                var layouts = r.layoutQueue.Where(Alive).OrderBy(e => Depth(e.transform)).ToList();
                r.layoutQueue.Clear();
                for (var u = CanvasUpdate.Prelayout; u <= CanvasUpdate.PostLayout; u++)
                    foreach (var e in layouts) Run(e, u);
                foreach (var e in layouts) e.LayoutComplete();
                r.rebuildingLayout = false;
            }
            if (r.graphicQueue.Count > 0)
            {
                r.rebuildingGraphics = true;
                var graphics = r.graphicQueue.Where(Alive).ToList();
                r.graphicQueue.Clear();
                r.graphicSet.Clear();
                for (var u = CanvasUpdate.PreRender; u < CanvasUpdate.MaxUpdateValue; u++)
                    foreach (var e in graphics) Run(e, u);
                foreach (var e in graphics) e.GraphicUpdateComplete();
                r.rebuildingGraphics = false;
            }
        }

        private static int Depth(Transform t) { int d = 0; for (; t != null; t = t.parent) d++; return d; }
    }

    // Fades of CanvasRenderer colours over virtual time (Graphic.CrossFadeColor).
    internal static class Fades
    {
        private sealed class Fade { public CanvasRenderer target; public Color from, to; public float start, duration; public bool unscaled, alphaOnly, rgbOnly; }
        private static readonly List<Fade> fades = new List<Fade>();

        static Fades()
        {
            EngineLoop.PostUpdate += Step;
            EngineLoop.BusySources.Add(() => fades.Count > 0);
            EngineLoop.ResetHooks += () => fades.Clear();
        }

        public static void Start(CanvasRenderer target, Color to, float duration, bool ignoreTimeScale, bool alphaOnly, bool rgbOnly)
        {
            fades.RemoveAll(f => f.target == target && (f.alphaOnly == alphaOnly || !alphaOnly && !rgbOnly));
            var from = target.GetColor();
            from.a = target.GetAlpha();
            if (duration <= 0f) { Apply(target, to, alphaOnly, rgbOnly); return; }
            fades.Add(new Fade { target = target, from = from, to = to, start = ignoreTimeScale ? Time.unscaledTime : Time.time, duration = duration, unscaled = ignoreTimeScale, alphaOnly = alphaOnly, rgbOnly = rgbOnly });
        }

        private static void Apply(CanvasRenderer r, Color c, bool alphaOnly, bool rgbOnly)
        {
            if (!alphaOnly) { var keep = r.GetColor(); r.SetColor(new Color(c.r, c.g, c.b, rgbOnly ? keep.a : c.a)); }
            if (!rgbOnly) r.SetAlpha(c.a);
        }

        private static void Step()
        {
            foreach (var f in fades.ToArray())
            {
                if (f.target == null) { fades.Remove(f); continue; }
                float now = f.unscaled ? Time.unscaledTime : Time.time;
                float k = Mathf.Clamp01((now - f.start) / f.duration);
                Apply(f.target, Color.Lerp(f.from, f.to, k), f.alphaOnly, f.rgbOnly);
                if (k >= 1f) fades.Remove(f);
            }
        }
    }

    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour, ICanvasElement
    {
        private Color graphicColor = Color.white;
        private bool raycast = true;
        private Material customMaterial;
        private CanvasRenderer rendererCache;
        private bool verticesDirty = true, materialDirty = true;

        public static Material defaultGraphicMaterial { get; } = new Material { name = "Default UI Material" };
        protected static Mesh workerMesh { get; } = new Mesh();
        protected static Texture2D s_WhiteTexture { get; } = new Texture2D(4, 4);

        public virtual Color color { get => graphicColor; set { if (graphicColor == value) return; graphicColor = value; SetVerticesDirty(); } }
        public virtual bool raycastTarget { get => raycast; set => raycast = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>(true);
        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (rendererCache == null) rendererCache = GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
                return rendererCache;
            }
        }

        public virtual Material defaultMaterial => defaultGraphicMaterial;
        public virtual Material material { get => customMaterial != null ? customMaterial : defaultMaterial; set { if (customMaterial == value) return; customMaterial = value; SetMaterialDirty(); } }
        public virtual Material materialForRendering
        {
            get
            {
                var m = material;
                foreach (var mod in GetComponents<IMaterialModifier>()) m = mod.GetModifiedMaterial(m);
                return m;
            }
        }
        public virtual Texture mainTexture => s_WhiteTexture;

        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }

        public virtual void SetLayoutDirty()
        {
            if (!IsActive()) return;
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }

        public virtual void SetVerticesDirty()
        {
            verticesDirty = true;
            if (!IsActive()) return;
            CanvasUpdateRegistry.RegisterCanvasElementForGraphicRebuild(this);
        }

        public virtual void SetMaterialDirty()
        {
            materialDirty = true;
            if (!IsActive()) return;
            CanvasUpdateRegistry.RegisterCanvasElementForGraphicRebuild(this);
        }

        protected override void OnEnable() { SetAllDirty(); }
        protected override void OnDisable() { CanvasUpdateRegistry.UnRegisterCanvasElementForRebuild(this); LayoutRebuilder.MarkLayoutForRebuild(rectTransform); }
        protected override void OnRectTransformDimensionsChange() { SetVerticesDirty(); }
        protected override void OnTransformParentChanged() { SetAllDirty(); }
        protected override void OnDidApplyAnimationProperties() { SetAllDirty(); }

        public virtual void Rebuild(CanvasUpdate update)
        {
            if (update != CanvasUpdate.PreRender || !IsActive()) return;
            if (verticesDirty) { verticesDirty = false; UpdateGeometry(); }
            if (materialDirty) { materialDirty = false; UpdateMaterial(); }
        }

        public virtual void LayoutComplete() { }
        public virtual void GraphicUpdateComplete() { }

        protected virtual void UpdateMaterial() { canvasRenderer.materialCount = 1; canvasRenderer.SetMaterial(materialForRendering, 0); }

        protected virtual void UpdateGeometry()
        {
            using (var vh = new VertexHelper())
            {
                OnPopulateMesh(vh);
                foreach (var mod in GetComponents<IMeshModifier>())
                    if (!(mod is Behaviour b) || b.isActiveAndEnabled) mod.ModifyMesh(vh);
                // Only the vertex count reaches the renderer. This stub never fills workerMesh
                // from the helper, unlike Unity, which fills it before SetMesh.
                canvasRenderer.SetVertexCount(vh.currentVertCount);
                canvasRenderer.SetMesh(workerMesh);
            }
        }

        // A quad over the rect, in the graphic's colour.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = GetPixelAdjustedRect();
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0, 0));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1, 0));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        [Obsolete] protected virtual void OnPopulateMesh(Mesh m) { }

        public virtual void SetNativeSize() { }
        /// <summary>
        /// This stub skips the walk over the ICanvasRaycastFilter components of the graphic and its
        /// parents that Unity's Raycast makes.
        /// </summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera) => isActiveAndEnabled && raycastTarget;
        public Rect GetPixelAdjustedRect() => rectTransform != null ? rectTransform.rect : new Rect();

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) => CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            if (!useRGB && !useAlpha) return;
            Fades.Start(canvasRenderer, targetColor, duration, ignoreTimeScale, alphaOnly: !useRGB, rgbOnly: !useAlpha);
        }
    }

    public abstract class MaskableGraphic : Graphic, IMaskable, IClippable, IMaterialModifier
    {
        protected bool m_ShouldRecalculateStencil = true;

        /// <summary>
        /// The material comes back unchanged, and Cullable and RecalculateClipping do nothing. So
        /// masks give no stencil material or culling here, unlike Unity.
        /// </summary>
        public virtual Material GetModifiedMaterial(Material baseMaterial) => baseMaterial;
        public virtual void Cullable(Rect clipRect, bool validRect) { }
        public virtual void SetClipRect(Rect clipRect, bool validRect) { if (validRect) canvasRenderer.EnableRectClipping(clipRect); else canvasRenderer.DisableRectClipping(); }
        public virtual void RecalculateClipping() { }
        public virtual void RecalculateMasking() { m_ShouldRecalculateStencil = true; SetMaterialDirty(); }
    }

    public class Image : MaskableGraphic, ILayoutElement, ICanvasRaycastFilter
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        private Sprite imageSprite, imageOverrideSprite;
        private Type imageType;
        private float imageFill = 1f;
        private Material imageMaterial;

        public Sprite sprite { get => imageSprite; set { if (ReferenceEquals(imageSprite, value)) return; imageSprite = value; SetAllDirty(); } }
        public Sprite overrideSprite { get => imageOverrideSprite != null ? imageOverrideSprite : sprite; set { imageOverrideSprite = value; SetAllDirty(); } }
        public Type type { get => imageType; set { if (imageType == value) return; imageType = value; SetVerticesDirty(); } }
        public float fillAmount { get => imageFill; set { var v = Mathf.Clamp01(value); if (imageFill == v) return; imageFill = v; SetVerticesDirty(); } }
        public float pixelsPerUnit => (overrideSprite != null ? overrideSprite.pixelsPerUnit : 100f) / ((canvas != null ? canvas.referencePixelsPerUnit : 100f));
        public override Texture mainTexture => overrideSprite != null ? overrideSprite.texture : base.mainTexture;
        public override Material material { get => imageMaterial != null ? imageMaterial : base.material; set { imageMaterial = value; SetMaterialDirty(); } }

        public override void SetNativeSize()
        {
            var s = overrideSprite;
            if (s == null || rectTransform == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height) / Mathf.Max(pixelsPerUnit, 1e-6f);
            SetAllDirty();
        }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0;
        public virtual float preferredWidth => overrideSprite == null ? 0 : overrideSprite.rect.width / pixelsPerUnit;
        public virtual float flexibleWidth => -1;
        public virtual float minHeight => 0;
        public virtual float preferredHeight => overrideSprite == null ? 0 : overrideSprite.rect.height / pixelsPerUnit;
        public virtual float flexibleHeight => -1;
        public virtual int layoutPriority => 0;
        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera) => true;
    }

    public class Text : MaskableGraphic, ILayoutElement
    {
        private string content = "";
        private int size = 14;

        public virtual string text { get => content; set { var v = value ?? ""; if (content == v) return; content = v; SetVerticesDirty(); SetLayoutDirty(); } }
        public int fontSize { get => size; set { size = value; SetAllDirty(); } }
        /// <summary>
        /// Setting horizontalOverflow or lineSpacing does not mark the text dirty in this stub,
        /// whereas Unity's setters queue a vertex and layout rebuild.
        /// </summary>
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public float lineSpacing { get; set; } = 1f;
        /// <summary>
        /// Unity's Text gives the font's texture here instead of a white one.
        /// </summary>
        public override Texture mainTexture => s_WhiteTexture;

        // Plain estimate of the text's size: half an em a character, one line height a line.
        public virtual float preferredWidth => TextSize.Width(content, fontSize);
        public virtual float preferredHeight => TextSize.Height(content, fontSize, lineSpacing, horizontalOverflow == HorizontalWrapMode.Wrap && rectTransform != null ? rectTransform.rect.width : 0);
        public virtual float minWidth => 0;
        public virtual float flexibleWidth => -1;
        public virtual float minHeight => 0;
        public virtual float flexibleHeight => -1;
        public virtual int layoutPriority => 0;
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }

        /// <summary>
        /// This builds one half-em quad per non-whitespace character on a single row, with no font,
        /// line breaks, wrapping or alignment. Unity builds glyph quads with its text generator.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Color32 c = color;
            int n = 0;
            foreach (var ch in content)
            {
                if (char.IsWhiteSpace(ch)) continue;
                int i = vh.currentVertCount;
                var p = new Vector3(n++ * fontSize * 0.5f, 0);
                vh.AddVert(p, c, Vector2.zero); vh.AddVert(p + new Vector3(0, fontSize), c, Vector2.up);
                vh.AddVert(p + new Vector3(fontSize * 0.5f, fontSize), c, Vector2.one); vh.AddVert(p + new Vector3(fontSize * 0.5f, 0), c, Vector2.right);
                vh.AddTriangle(i, i + 1, i + 2); vh.AddTriangle(i + 2, i + 3, i);
            }
        }
    }

    // Plain text metrics shared by Text and TextMeshPro's stand-ins.
    public static class TextSize
    {
        public static float Width(string text, float fontSize)
        {
            if (string.IsNullOrEmpty(text)) return 0;
            return StripTags(text).Split('\n').Max(l => l.Length) * fontSize * 0.5f;
        }

        public static float Height(string text, float fontSize, float lineSpacing, float wrapWidth)
        {
            if (string.IsNullOrEmpty(text)) return 0;
            int lines = 0;
            foreach (var l in StripTags(text).Split('\n'))
                lines += wrapWidth > 0 ? Math.Max(1, (int)Math.Ceiling(l.Length * fontSize * 0.5f / wrapWidth)) : 1;
            return lines * fontSize * 1.2f * Math.Max(lineSpacing, 0.01f);
        }

        public static string StripTags(string text)
        {
            if (text == null || text.IndexOf('<') < 0) return text ?? "";
            return System.Text.RegularExpressions.Regex.Replace(text, "<[^<>]*>", "");
        }
    }

    public class VertexHelper : IDisposable
    {
        private readonly List<UIVertex> verts = new List<UIVertex>();
        private readonly List<int> indices = new List<int>();

        public VertexHelper() { }
        /// <summary>
        /// The mesh argument is ignored, whereas Unity's constructor copies that mesh's vertices
        /// and indices.
        /// </summary>
        public VertexHelper(Mesh m) { }

        public int currentVertCount => verts.Count;
        public void Clear() { verts.Clear(); indices.Clear(); }
        public void Dispose() { }

        public void AddVert(Vector3 position, Color32 color, Vector4 uv0, Vector4 uv1, Vector4 uv2, Vector4 uv3, Vector3 normal, Vector4 tangent) =>
            verts.Add(new UIVertex { position = position, color = color, uv0 = uv0, uv1 = uv1, uv2 = uv2, uv3 = uv3, normal = normal, tangent = tangent });
        public void AddVert(Vector3 position, Color32 color, Vector4 uv0, Vector4 uv1, Vector3 normal, Vector4 tangent) =>
            AddVert(position, color, uv0, uv1, Vector4.zero, Vector4.zero, normal, tangent);
        public void AddVert(Vector3 position, Color32 color, Vector4 uv0) =>
            AddVert(position, color, uv0, Vector4.zero, UIVertex.simpleVert.normal, UIVertex.simpleVert.tangent);
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) => AddVert(position, color, (Vector4)uv0);
        public void AddTriangle(int idx0, int idx1, int idx2) { indices.Add(idx0); indices.Add(idx1); indices.Add(idx2); }

        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            if (verts == null) return;
            int start = currentVertCount;
            this.verts.AddRange(verts);
            for (int i = 0; i < verts.Count; i++) indices.Add(start + i);
        }

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            if (stream == null) return;
            stream.Clear();
            foreach (var i in indices) stream.Add(verts[i]);
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        private Graphic target;
        protected Graphic graphic => target != null ? target : (target = GetComponent<Graphic>());
        protected override void OnEnable() { graphic?.SetVerticesDirty(); }
        protected override void OnDisable() { graphic?.SetVerticesDirty(); }
        protected override void OnDidApplyAnimationProperties() { graphic?.SetVerticesDirty(); }
        public virtual void ModifyMesh(Mesh mesh) { }
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        private Color shadowColor = new Color(0f, 0f, 0f, 0.5f);
        private Vector2 distance = new Vector2(1f, -1f);
        public Color effectColor { get => shadowColor; set { shadowColor = value; graphic?.SetVerticesDirty(); } }
        public Vector2 effectDistance { get => distance; set { distance = value; graphic?.SetVerticesDirty(); } }
        public bool useGraphicAlpha { get; set; } = true;

        // Adds a copy of the vertices, offset and in the effect colour, under the original ones.
        protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
        {
            for (int i = start; i < end; i++)
            {
                var v = verts[i];
                verts.Add(v);
                v.position += new Vector3(x, y);
                var c = color;
                if (useGraphicAlpha) c.a = (byte)(c.a * verts[i].color.a / 255);
                v.color = c;
                verts[i] = v;
            }
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            var list = new List<UIVertex>();
            vh.GetUIVertexStream(list);
            ApplyShadow(list, effectColor, 0, list.Count, effectDistance.x, effectDistance.y);
            vh.Clear();
            vh.AddUIVertexTriangleStream(list);
        }
    }

    public class Outline : Shadow
    {
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            var list = new List<UIVertex>();
            vh.GetUIVertexStream(list);
            int n = list.Count;
            foreach (var (x, y) in new[] { (1, 1), (1, -1), (-1, 1), (-1, -1) })
                ApplyShadow(list, effectColor, list.Count - n, list.Count, effectDistance.x * x, effectDistance.y * y);
            vh.Clear();
            vh.AddUIVertexTriangleStream(list);
        }
    }
}
