// Stand-in for the Unity engine's UI roots (Canvas, CanvasGroup, CanvasRenderer) and RectTransformUtility:
// values are kept and reported back; once a frame (PostLateUpdate) the UI's layout and graphic rebuilds run,
// then Canvas.willRenderCanvases is raised (Unity's rebuild registry is its first subscriber). Root canvases
// cover the screen. RectTransformUtility is plain math on the stored
// transforms (screen space overlay when the camera is null).
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// Each enabled canvas joins a shared live list that engine reset empties along with both
    /// events' subscribers. On every PostLateUpdate, each root screen-space canvas first has its
    /// RectTransform forced to cover the screen, with its prior values saved in undriven and
    /// restored once it is no longer root or turns world space. Then the pre-render event, the
    /// rebuild registry and willRenderCanvases run. A throwing canvas or handler is logged without
    /// stopping the rest.
    /// </summary>
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed partial class Canvas : Behaviour
    {
        public delegate void WillRenderCanvases();

        private static WillRenderCanvases willRender;
        public static event WillRenderCanvases willRenderCanvases { add => willRender += value; remove => willRender -= value; }
        public static event WillRenderCanvases preWillRenderCanvases;

        static Canvas()
        {
            EngineLoop.PostLateUpdate += RenderFrame;
            EngineLoop.ResetHooks += () => { willRender = null; preWillRenderCanvases = null; live.Clear(); };
        }

        internal static void EnsureHooked() { }

        private static readonly List<Canvas> live = new List<Canvas>();

        private void OnEnable() { if (!live.Contains(this)) live.Add(this); DriveRootTransform(); }
        private void OnDisable() => live.Remove(this);

        // A root canvas in screen space covers the screen: its rectangle is the screen's size (over the
        // CanvasScaler's factor) and its world units are pixels from the bottom-left corner (overlay), or it
        // sits planeDistance in front of its camera, scaled to fill the view.
        private (Vector2 amin, Vector2 amax, Vector2 pivot, Vector2 size, Vector3 pos, Quaternion rot, Vector3 scale)? undriven;

        private void DriveRootTransform()
        {
            if (!(transform is RectTransform rt)) return;
            if (renderMode == RenderMode.WorldSpace || !isRootCanvas)
            {
                // A canvas made root for a moment (created, then parented under another) gets its own values back.
                if (undriven is { } u)
                {
                    rt.anchorMin = u.amin; rt.anchorMax = u.amax; rt.pivot = u.pivot; rt.sizeDelta = u.size;
                    rt.localPosition = u.pos; rt.localRotation = u.rot; rt.localScale = u.scale;
                    undriven = null;
                }
                return;
            }
            undriven ??= (rt.anchorMin, rt.anchorMax, rt.pivot, rt.sizeDelta, rt.localPosition, rt.localRotation, rt.localScale);
            GetComponent<CanvasScaler>()?.UpdateScale(this);
            float k = scaleFactor > 0 ? scaleFactor : 1f;
            rt.anchorMin = rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width / k, Screen.height / k);
            var cam = renderMode == RenderMode.ScreenSpaceCamera ? worldCamera : null;
            if (cam == null)
            {
                rt.rotation = Quaternion.identity;
                rt.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
                rt.localScale = new Vector3(k, k, k);
                return;
            }
            float d = planeDistance;
            var p0 = cam.ScreenToWorldPoint(new Vector3(0, 0, d));
            var p1 = cam.ScreenToWorldPoint(new Vector3(1, 0, d));
            float unit = (p1 - p0).magnitude * k;
            rt.rotation = cam.transform.rotation;
            rt.position = cam.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, d));
            rt.localScale = new Vector3(unit, unit, unit);
        }

        private static void RenderFrame()
        {
            foreach (var c in live.ToArray())
                if (c != null && c.isActiveAndEnabled)
                {
                    try { c.DriveRootTransform(); } catch (Exception e) { Debug.LogException(e, c); }
                }
            preWillRenderCanvases?.Invoke();
            CanvasUpdateRegistry.PerformUpdate();
            Raise(willRender);
        }

        private static void Raise(WillRenderCanvases handlers)
        {
            if (handlers == null) return;
            foreach (WillRenderCanvases h in handlers.GetInvocationList())
            {
                try { h(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        // Runs the layout and graphic rebuilds now (as Unity does before the canvases render).
        public static void ForceUpdateCanvases()
        {
            foreach (var c in live.ToArray()) if (c != null && c.isActiveAndEnabled) c.DriveRootTransform();
            CanvasUpdateRegistry.PerformUpdate();
            Raise(willRender);
        }

        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;

        public bool isRootCanvas
        {
            get
            {
                for (var t = transform.parent; t != null; t = t.parent)
                    if (t.GetComponent<Canvas>() != null) return false;
                return true;
            }
        }

        public Canvas rootCanvas
        {
            get
            {
                Canvas found = this;
                for (var t = transform.parent; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null) found = c;
                }
                return found;
            }
        }

        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
    }

    // CanvasGroup: alpha, interactable and blocksRaycasts apply to the group's children (see Selectable).
    public sealed partial class CanvasGroup : Behaviour
    {
        private float groupAlpha = 1f;
        public float alpha { get => groupAlpha; set => groupAlpha = Mathf.Clamp01(value); }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public sealed partial class CanvasRenderer : Component
    {
        private Color rendererColor = Color.white;
        private float rendererAlpha = 1f;
        private readonly List<Material> materials = new List<Material>();

        public bool hasRectClipping { get; private set; }
        public Rect clipRect { get; private set; }
        public int materialCount { get => materials.Count; set { while (materials.Count < value) materials.Add(null); if (materials.Count > value) materials.RemoveRange(value, materials.Count - value); } }
        // The vertices last given by the graphic's rebuild (the stand-in does not draw them).
        public int VertexCount { get; private set; }

        public void SetColor(Color color) => rendererColor = color;
        public Color GetColor() => rendererColor;
        public void SetAlpha(float alpha) => rendererAlpha = alpha;
        public float GetAlpha() => rendererAlpha;
        public void SetMaterial(Material material, int index) { materialCount = Math.Max(materialCount, index + 1); materials[index] = material; }
        /// <summary>
        /// The texture argument is ignored in this stub, unlike Unity, which renders with the
        /// texture it is given.
        /// </summary>
        public void SetMaterial(Material material, Texture texture) => SetMaterial(material, 0);
        public Mesh Mesh { get; private set; }
        public void SetMesh(Mesh mesh) => Mesh = mesh;
        public void Clear() { VertexCount = 0; Mesh = null; }
        public void EnableRectClipping(Rect rect) { hasRectClipping = true; clipRect = rect; }
        public void DisableRectClipping() { hasRectClipping = false; }
        internal void SetVertexCount(int n) => VertexCount = n;
    }

    // Concrete types for blank serialized fields of the UI's abstract types (see SceneData).
    internal static class UIStandInSetup
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            var map = SceneData.ConcreteFor;
            map.TryAdd("UnityEngine.UI.LayoutGroup", "UnityEngine.UI.VerticalLayoutGroup");
            map.TryAdd("UnityEngine.UI.HorizontalOrVerticalLayoutGroup", "UnityEngine.UI.VerticalLayoutGroup");
            map.TryAdd("UnityEngine.UI.BaseMeshEffect", "UnityEngine.UI.Outline");
            map.TryAdd("UnityEngine.EventSystems.BaseRaycaster", "UnityEngine.UI.GraphicRaycaster");
            map.TryAdd("UnityEngine.EventSystems.BaseInputModule", "UnityEngine.EventSystems.StandaloneInputModule");
            map.TryAdd("UnityEngine.EventSystems.PointerInputModule", "UnityEngine.EventSystems.StandaloneInputModule");
            map.TryAdd("TMPro.TMP_Asset", "TMPro.TMP_FontAsset");
        }
    }

    public static class RectTransformUtility
    {
        private static Vector2 ScreenOf(Camera cam, Vector3 world) => cam == null ? new Vector2(world.x, world.y) : (Vector2)cam.WorldToScreenPoint(world);

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => ScreenOf(cam, worldPoint);

        /// <summary>
        /// With a camera, this stub places the point at the rectangle's depth along the camera's
        /// forward axis and returns true for any non-null rect. Unity intersects the screen ray
        /// with the rectangle's own plane and returns false when the ray misses it.
        /// </summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            if (rect == null) return false;
            if (cam == null) { worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z); return true; }
            var ct = cam.transform;
            float depth = Vector3.Dot(rect.position - ct.position, ct.forward);
            worldPoint = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, depth));
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}
