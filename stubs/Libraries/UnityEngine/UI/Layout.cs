// Stand-in for Unity UI's auto layout (LayoutGroup, Horizontal/Vertical/GridLayoutGroup, LayoutRebuilder,
// LayoutUtility) and the canvas components that keep values only (CanvasScaler, GraphicRaycaster). The
// layout is plain rectangle math on the stored RectTransforms: sizes from the children's
// min/preferred/flexible sizes, run at the canvas update or by ForceRebuildLayoutImmediate.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset : ICloneableStandIn
    {
        object ICloneableStandIn.CloneForCopy() => new RectOffset(left, right, top, bottom);
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
        public Rect Add(Rect r) => new Rect(r.x - left, r.y - bottom, r.width + horizontal, r.height + vertical);
        public override string ToString() => $"RectOffset (l:{left} r:{right} t:{top} b:{bottom})";
    }
}

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }

    public interface ILayoutController { void SetLayoutHorizontal(); void SetLayoutVertical(); }
    public interface ILayoutGroup : ILayoutController { }
    public interface ILayoutIgnorer { bool ignoreLayout { get; } }

    internal static class LayoutMath
    {
        public static bool Live(object c) => !(c is Behaviour b) || b.isActiveAndEnabled;

        // Places a child from the parent's left (axis 0) or top (axis 1) edge, as a layout group does.
        public static void Place(RectTransform rect, int axis, float pos, float? size)
        {
            if (rect == null) return;
            float s = size ?? rect.sizeDelta[axis];
            var min = rect.anchorMin; var max = rect.anchorMax;
            float anchor = axis == 0 ? 0f : 1f;
            min[axis] = anchor; max[axis] = anchor;
            rect.anchorMin = min; rect.anchorMax = max;
            var sd = rect.sizeDelta; sd[axis] = s; rect.sizeDelta = sd;
            var p = rect.anchoredPosition;
            p[axis] = axis == 0 ? pos + s * rect.pivot.x : -pos - s * (1f - rect.pivot.y);
            rect.anchoredPosition = p;
        }
    }

    public static class LayoutUtility
    {
        public static float GetMinSize(RectTransform rect, int axis) => axis == 0 ? GetMinWidth(rect) : GetMinHeight(rect);
        public static float GetPreferredSize(RectTransform rect, int axis) => axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect);
        public static float GetFlexibleSize(RectTransform rect, int axis) => axis == 0 ? GetFlexibleWidth(rect) : GetFlexibleHeight(rect);
        public static float GetMinWidth(RectTransform rect) => GetLayoutProperty(rect, e => e.minWidth, 0);
        public static float GetPreferredWidth(RectTransform rect) => Mathf.Max(GetMinWidth(rect), GetLayoutProperty(rect, e => e.preferredWidth, 0));
        public static float GetFlexibleWidth(RectTransform rect) => GetLayoutProperty(rect, e => e.flexibleWidth, 0);
        public static float GetMinHeight(RectTransform rect) => GetLayoutProperty(rect, e => e.minHeight, 0);
        public static float GetPreferredHeight(RectTransform rect) => Mathf.Max(GetMinHeight(rect), GetLayoutProperty(rect, e => e.preferredHeight, 0));
        public static float GetFlexibleHeight(RectTransform rect) => GetLayoutProperty(rect, e => e.flexibleHeight, 0);

        public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue) => GetLayoutProperty(rect, property, defaultValue, out _);

        // The value of the highest-priority layout element that sets it (>= 0); the largest among equals.
        public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue, out ILayoutElement source)
        {
            source = null;
            if (rect == null) return 0;
            float value = defaultValue;
            int priority = int.MinValue;
            foreach (var e in rect.GetComponents<ILayoutElement>())
            {
                if (!LayoutMath.Live(e)) continue;
                float v = property(e);
                if (v < 0) continue;
                if (e.layoutPriority > priority) { priority = e.layoutPriority; value = v; source = e; }
                else if (e.layoutPriority == priority && v > value) { value = v; source = e; }
            }
            return value;
        }
    }

    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        private static readonly List<LayoutGroup> live = new List<LayoutGroup>();
        private RectOffset groupPadding = new RectOffset();
        private TextAnchor alignment = TextAnchor.UpperLeft;
        private readonly List<RectTransform> children = new List<RectTransform>();
        private Vector2 totalMin, totalPreferred, totalFlexible;
        private int childSignature;

        static LayoutGroup() { EngineLoop.ResetHooks += () => live.Clear(); }

        public RectOffset padding { get => groupPadding; set { groupPadding = value ?? new RectOffset(); SetDirty(); } }
        public TextAnchor childAlignment { get => alignment; set { alignment = value; SetDirty(); } }
        protected RectTransform rectTransform => transform as RectTransform;
        protected List<RectTransform> rectChildren => children;

        public virtual void CalculateLayoutInputHorizontal()
        {
            children.Clear();
            foreach (Transform t in transform)
            {
                if (!(t is RectTransform rt) || !t.gameObject.activeInHierarchy) continue;
                if (t.GetComponents<ILayoutIgnorer>().Any(i => LayoutMath.Live(i) && i.ignoreLayout)) continue;
                children.Add(rt);
            }
        }

        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        public virtual float minWidth => GetTotalMinSize(0);
        public virtual float preferredWidth => GetTotalPreferredSize(0);
        public virtual float flexibleWidth => GetTotalFlexibleSize(0);
        public virtual float minHeight => GetTotalMinSize(1);
        public virtual float preferredHeight => GetTotalPreferredSize(1);
        public virtual float flexibleHeight => GetTotalFlexibleSize(1);
        public virtual int layoutPriority => 0;

        protected float GetTotalMinSize(int axis) => totalMin[axis];
        protected float GetTotalPreferredSize(int axis) => totalPreferred[axis];
        protected float GetTotalFlexibleSize(int axis) => totalFlexible[axis];

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            this.totalMin[axis] = totalMin; this.totalPreferred[axis] = totalPreferred; this.totalFlexible[axis] = totalFlexible;
        }

        protected float GetAlignmentOnAxis(int axis) => axis == 0 ? ((int)childAlignment % 3) * 0.5f : ((int)childAlignment / 3) * 0.5f;

        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float required = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
            float surplus = rectTransform.rect.size[axis] - required;
            return (axis == 0 ? padding.left : padding.top) + surplus * GetAlignmentOnAxis(axis);
        }

        /// <summary>
        /// Unlike Unity, which records the anchors, position and size it sets as driven by this
        /// group through a DrivenRectTransformTracker, this stub only writes them.
        /// </summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos) => LayoutMath.Place(rect, axis, pos, null);
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size) => LayoutMath.Place(rect, axis, pos, size);

        protected void SetProperty<T>(ref T currentValue, T newValue)
        {
            if (EqualityComparer<T>.Default.Equals(currentValue, newValue)) return;
            currentValue = newValue;
            SetDirty();
        }

        /// <summary>
        /// Unity defers the mark to a later frame when a layout rebuild is already running; this
        /// stub marks right away even during a rebuild.
        /// </summary>
        protected void SetDirty() { if (IsActive()) LayoutRebuilder.MarkLayoutForRebuild(rectTransform); }
        protected override void OnEnable() { if (!live.Contains(this)) live.Add(this); SetDirty(); }
        protected override void OnDisable() { live.Remove(this); LayoutRebuilder.MarkLayoutForRebuild(rectTransform); }
        protected override void OnRectTransformDimensionsChange() => SetDirty();

        // The engine tells a group when its children or its size change; the stand-in looks once a frame.
        internal static void MarkChangedGroups()
        {
            foreach (var g in live.ToArray())
            {
                if (g == null || !g.isActiveAndEnabled) continue;
                var size = g.rectTransform != null ? g.rectTransform.rect.size : Vector2.zero;
                int sig = HashCode.Combine(size.x, size.y);
                foreach (Transform t in g.transform) sig = sig * 31 + (t.gameObject.activeSelf ? t.GetInstanceID() : 0);
                if (sig != g.childSignature) { g.childSignature = sig; g.SetDirty(); }
            }
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        private float groupSpacing;
        private bool expandW = true, expandH = true, controlW = true, controlH = true, scaleW, scaleH, reverse;

        public float spacing { get => groupSpacing; set => SetProperty(ref groupSpacing, value); }
        public bool childForceExpandWidth { get => expandW; set => SetProperty(ref expandW, value); }
        public bool childForceExpandHeight { get => expandH; set => SetProperty(ref expandH, value); }
        public bool childControlWidth { get => controlW; set => SetProperty(ref controlW, value); }
        public bool childControlHeight { get => controlH; set => SetProperty(ref controlH, value); }
        public bool childScaleWidth { get => scaleW; set => SetProperty(ref scaleW, value); }
        public bool childScaleHeight { get => scaleH; set => SetProperty(ref scaleH, value); }
        public bool reverseArrangement { get => reverse; set => SetProperty(ref reverse, value); }

        private void ChildSizes(RectTransform child, int axis, bool control, bool expand, out float min, out float preferred, out float flexible)
        {
            if (!control) { min = child.sizeDelta[axis]; preferred = min; flexible = 0; }
            else { min = LayoutUtility.GetMinSize(child, axis); preferred = LayoutUtility.GetPreferredSize(child, axis); flexible = LayoutUtility.GetFlexibleSize(child, axis); }
            if (expand) flexible = Mathf.Max(flexible, 1);
        }

        private float Scale(RectTransform child, int axis) => (axis == 0 ? childScaleWidth : childScaleHeight) ? child.localScale[axis] : 1f;

        protected void CalcAlongAxis(int axis, bool isVertical)
        {
            float pad = axis == 0 ? padding.horizontal : padding.vertical;
            bool control = axis == 0 ? childControlWidth : childControlHeight;
            bool expand = axis == 0 ? childForceExpandWidth : childForceExpandHeight;
            float tMin = pad, tPref = pad, tFlex = 0;
            bool other = isVertical ^ (axis == 1);
            foreach (var child in rectChildren)
            {
                ChildSizes(child, axis, control, expand, out var min, out var pref, out var flex);
                float s = Scale(child, axis);
                min *= s; pref *= s; flex *= s;
                if (other) { tMin = Mathf.Max(min + pad, tMin); tPref = Mathf.Max(pref + pad, tPref); tFlex = Mathf.Max(flex, tFlex); }
                else { tMin += min + spacing; tPref += pref + spacing; tFlex += flex; }
            }
            if (!other && rectChildren.Count > 0) { tMin -= spacing; tPref -= spacing; }
            SetLayoutInputForAxis(tMin, Mathf.Max(tMin, tPref), tFlex, axis);
        }

        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            float size = rectTransform.rect.size[axis];
            bool control = axis == 0 ? childControlWidth : childControlHeight;
            bool expand = axis == 0 ? childForceExpandWidth : childForceExpandHeight;
            float align = GetAlignmentOnAxis(axis);
            bool other = isVertical ^ (axis == 1);
            var list = reverseArrangement ? Enumerable.Reverse(rectChildren).ToList() : rectChildren.ToList();
            if (other)
            {
                float inner = size - (axis == 0 ? padding.horizontal : padding.vertical);
                foreach (var child in list)
                {
                    ChildSizes(child, axis, control, expand, out var min, out var pref, out var flex);
                    float s = Scale(child, axis);
                    float required = Mathf.Clamp(inner, min, flex > 0 ? size : pref);
                    float start = GetStartOffset(axis, required * s);
                    // Unity passes the child's scale into the placement, so a scaled child's pivot
                    // offset is size times pivot times scale. This stub places every child as if
                    // its scale were 1. With childScaleWidth or childScaleHeight on and a scale
                    // other than 1, positions differ from Unity.
                    if (control) SetChildAlongAxis(child, axis, start, required);
                    else SetChildAlongAxis(child, axis, start + (required - child.sizeDelta[axis]) * align);
                }
                return;
            }
            float pos = axis == 0 ? padding.left : padding.top;
            float multiplier = 0;
            float surplus = size - GetTotalPreferredSize(axis);
            if (surplus > 0)
            {
                if (GetTotalFlexibleSize(axis) == 0) pos = GetStartOffset(axis, GetTotalPreferredSize(axis) - (axis == 0 ? padding.horizontal : padding.vertical));
                else multiplier = surplus / GetTotalFlexibleSize(axis);
            }
            float lerp = 0;
            if (GetTotalMinSize(axis) != GetTotalPreferredSize(axis))
                lerp = Mathf.Clamp01((size - GetTotalMinSize(axis)) / (GetTotalPreferredSize(axis) - GetTotalMinSize(axis)));
            foreach (var child in list)
            {
                ChildSizes(child, axis, control, expand, out var min, out var pref, out var flex);
                float s = Scale(child, axis);
                float childSize = Mathf.Lerp(min, pref, lerp) + flex * multiplier;
                if (control) SetChildAlongAxis(child, axis, pos, childSize);
                else SetChildAlongAxis(child, axis, pos + (childSize - child.sizeDelta[axis]) * align);
                pos += childSize * s + spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal() { base.CalculateLayoutInputHorizontal(); CalcAlongAxis(0, false); }
        public override void CalculateLayoutInputVertical() => CalcAlongAxis(1, false);
        public override void SetLayoutHorizontal() => SetChildrenAlongAxis(0, false);
        public override void SetLayoutVertical() => SetChildrenAlongAxis(1, false);
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal() { base.CalculateLayoutInputHorizontal(); CalcAlongAxis(0, true); }
        public override void CalculateLayoutInputVertical() => CalcAlongAxis(1, true);
        public override void SetLayoutHorizontal() => SetChildrenAlongAxis(0, true);
        public override void SetLayoutVertical() => SetChildrenAlongAxis(1, true);
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
        public enum Axis { Horizontal, Vertical }
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        private Corner corner;
        private Axis axisStart;
        private Vector2 cell = new Vector2(100, 100), gap;
        private Constraint constraintKind;
        private int count = 2;

        public Corner startCorner { get => corner; set => SetProperty(ref corner, value); }
        public Axis startAxis { get => axisStart; set => SetProperty(ref axisStart, value); }
        public Vector2 cellSize { get => cell; set => SetProperty(ref cell, value); }
        public Vector2 spacing { get => gap; set => SetProperty(ref gap, value); }
        public Constraint constraint { get => constraintKind; set => SetProperty(ref constraintKind, value); }
        public int constraintCount { get => count; set => SetProperty(ref count, Mathf.Max(1, value)); }

        private int Columns(float width) => Mathf.Max(1, Mathf.FloorToInt((width - padding.horizontal + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
        private int Rows(float height) => Mathf.Max(1, Mathf.FloorToInt((height - padding.vertical + spacing.y + 0.001f) / (cellSize.y + spacing.y)));

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            int n = rectChildren.Count, minCols, prefCols;
            if (constraint == Constraint.FixedColumnCount) minCols = prefCols = constraintCount;
            else if (constraint == Constraint.FixedRowCount) minCols = prefCols = Mathf.CeilToInt(n / (float)constraintCount - 0.001f);
            else { minCols = 1; prefCols = Mathf.CeilToInt(Mathf.Sqrt(n)); }
            SetLayoutInputForAxis(padding.horizontal + (cellSize.x + spacing.x) * minCols - spacing.x,
                padding.horizontal + (cellSize.x + spacing.x) * prefCols - spacing.x, -1, 0);
        }

        public override void CalculateLayoutInputVertical()
        {
            int n = rectChildren.Count, rows;
            if (constraint == Constraint.FixedColumnCount) rows = Mathf.CeilToInt(n / (float)constraintCount - 0.001f);
            else if (constraint == Constraint.FixedRowCount) rows = constraintCount;
            else rows = Mathf.CeilToInt(n / (float)Columns(rectTransform.rect.width) - 0.001f);
            float h = padding.vertical + (cellSize.y + spacing.y) * rows - spacing.y;
            SetLayoutInputForAxis(h, h, -1, 1);
        }

        public override void SetLayoutHorizontal() => SetCells(0);
        public override void SetLayoutVertical() => SetCells(1);

        private void SetCells(int axis)
        {
            int n = rectChildren.Count;
            if (n == 0) return;
            var size = rectTransform.rect.size;
            int cols, rows;
            if (constraint == Constraint.FixedColumnCount) { cols = constraintCount; rows = Mathf.CeilToInt(n / (float)cols - 0.001f); }
            else if (constraint == Constraint.FixedRowCount) { rows = constraintCount; cols = Mathf.CeilToInt(n / (float)rows - 0.001f); }
            else { cols = Columns(size.x); rows = Rows(size.y); }
            int perMain = startAxis == Axis.Horizontal ? cols : rows;
            int actualCols = startAxis == Axis.Horizontal ? Mathf.Clamp(cols, 1, n) : Mathf.Clamp(cols, 1, Mathf.CeilToInt(n / (float)perMain));
            int actualRows = startAxis == Axis.Horizontal ? Mathf.Clamp(rows, 1, Mathf.CeilToInt(n / (float)perMain)) : Mathf.Clamp(rows, 1, n);
            var required = new Vector2(actualCols * cellSize.x + (actualCols - 1) * spacing.x, actualRows * cellSize.y + (actualRows - 1) * spacing.y);
            var start = new Vector2(GetStartOffset(0, required.x), GetStartOffset(1, required.y));
            int cornerX = (int)startCorner % 2, cornerY = (int)startCorner / 2;
            for (int i = 0; i < n; i++)
            {
                int x = startAxis == Axis.Horizontal ? i % perMain : i / perMain;
                int y = startAxis == Axis.Horizontal ? i / perMain : i % perMain;
                if (cornerX == 1) x = actualCols - 1 - x;
                if (cornerY == 1) y = actualRows - 1 - y;
                if (axis == 0) SetChildAlongAxis(rectChildren[i], 0, start.x + (cellSize.x + spacing.x) * x, cellSize.x);
                else SetChildAlongAxis(rectChildren[i], 1, start.y + (cellSize.y + spacing.y) * y, cellSize.y);
            }
        }
    }

    // Rebuilds the layout of a root (the topmost layout group above the marked rect) and what it holds.
    public class LayoutRebuilder : ICanvasElement
    {
        private readonly RectTransform root;
        private LayoutRebuilder(RectTransform root) { this.root = root; }

        public Transform transform => root;
        public bool IsDestroyed() => root == null;
        public void LayoutComplete() { }
        public void GraphicUpdateComplete() { }
        public override bool Equals(object obj) => obj is LayoutRebuilder o && ReferenceEquals(o.root, root);
        public override int GetHashCode() => root != null ? root.GetInstanceID() : 0;

        public void Rebuild(CanvasUpdate executing)
        {
            if (executing == CanvasUpdate.Layout && root != null) ForceRebuildLayoutImmediate(root);
        }

        private static bool Valid(Component c, Func<Component, bool> has) => c != null && has(c);
        private static bool HasLayoutGroup(Transform t) => t != null && t.GetComponents<ILayoutGroup>().Any(LayoutMath.Live);
        private static bool HasController(Transform t) => t != null && t.GetComponents<ILayoutController>().Any(LayoutMath.Live);

        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect == null || !rect.gameObject.activeInHierarchy) return;
            var layoutRoot = rect;
            while (layoutRoot.parent is RectTransform p && HasLayoutGroup(p)) layoutRoot = p;
            if (layoutRoot == rect && !HasController(layoutRoot)) return;
            CanvasUpdateRegistry.TryRegisterCanvasElementForLayoutRebuild(new LayoutRebuilder(layoutRoot));
        }

        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            Calculate(layoutRoot, e => e.CalculateLayoutInputHorizontal());
            Control(layoutRoot, c => c.SetLayoutHorizontal());
            Calculate(layoutRoot, e => e.CalculateLayoutInputVertical());
            Control(layoutRoot, c => c.SetLayoutVertical());
        }

        private static void Calculate(RectTransform rect, Action<ILayoutElement> action)
        {
            if (rect == null || !rect.gameObject.activeInHierarchy) return;
            var elements = rect.GetComponents<ILayoutElement>().Where(LayoutMath.Live).ToList();
            // Children first, but only under layout groups (their sizes feed the group's).
            if (elements.Any(e => e is ILayoutGroup))
                foreach (Transform c in rect) Calculate(c as RectTransform, action);
            // Each element's call runs through Safe, so an exception is logged and the remaining
            // elements still run. In Unity an exception aborts the rest of that rebuild and, from
            // ForceRebuildLayoutImmediate, reaches the caller.
            foreach (var e in elements) Safe(() => action(e), e);
        }

        private static void Control(RectTransform rect, Action<ILayoutController> action)
        {
            if (rect == null || !rect.gameObject.activeInHierarchy) return;
            var controllers = rect.GetComponents<ILayoutController>().Where(LayoutMath.Live).ToList();
            // Unity calls ILayoutSelfController components before the other controllers, and it
            // descends into children only when this rect has a live controller. This stub keeps
            // component order and always descends.
            foreach (var c in controllers) Safe(() => action(c), c);
            foreach (Transform child in rect) Control(child as RectTransform, action);
        }

        private static void Safe(Action a, object ctx)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e, ctx as Object); }
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }
        public enum Unit { Centimeters, Millimeters, Inches, Points, Picas }

        public ScaleMode uiScaleMode { get; set; }
        public float referencePixelsPerUnit { get; set; } = 100f;
        public float scaleFactor { get; set; } = 1f;
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public ScreenMatchMode screenMatchMode { get; set; }
        public float matchWidthOrHeight { get; set; }
        public float defaultSpriteDPI { get; set; } = 96;

        // The canvas's scale factor for the current screen, as the scaler's mode computes it.
        internal void UpdateScale(Canvas canvas)
        {
            if (!isActiveAndEnabled) return;
            float factor = scaleFactor;
            if (uiScaleMode == ScaleMode.ScaleWithScreenSize && referenceResolution.x > 0 && referenceResolution.y > 0)
            {
                float sx = Screen.width / referenceResolution.x, sy = Screen.height / referenceResolution.y;
                factor = screenMatchMode switch
                {
                    ScreenMatchMode.Expand => Mathf.Min(sx, sy),
                    ScreenMatchMode.Shrink => Mathf.Max(sx, sy),
                    _ => Mathf.Pow(2f, Mathf.Lerp(Mathf.Log(sx, 2f), Mathf.Log(sy, 2f), matchWidthOrHeight)),
                };
            }
            else if (uiScaleMode == ScaleMode.ConstantPhysicalSize) factor = Screen.dpi / (defaultSpriteDPI > 0 ? defaultSpriteDPI : 96f);
            // In ConstantPhysicalSize mode Unity works differently. It divides the screen DPI, or
            // a fallback DPI when that is zero, by a target DPI taken from the physical unit. It
            // also multiplies referencePixelsPerUnit by that target DPI over defaultSpriteDPI.
            // This stub divides Screen.dpi by defaultSpriteDPI and copies referencePixelsPerUnit
            // unchanged.
            canvas.scaleFactor = factor;
            canvas.referencePixelsPerUnit = referencePixelsPerUnit;
        }
    }

    public class GraphicRaycaster : BaseRaycaster
    {
        public override Camera eventCamera
        {
            get
            {
                var c = GetComponent<Canvas>();
                // Unity returns Camera.main when a non-overlay canvas has no worldCamera set. This
                // stub returns null then.
                return c == null || c.renderMode == RenderMode.ScreenSpaceOverlay ? null : c.worldCamera;
            }
        }
        /// <summary>
        /// Unity's raycaster appends the canvas's graphics under the pointer. This stub's body is
        /// empty and never adds a result.
        /// </summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }
}
