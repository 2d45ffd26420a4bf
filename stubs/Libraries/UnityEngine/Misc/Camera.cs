// Stand-in for the Unity engine's Camera and Screen: plain values (nothing is rendered); the camera's
// screen/viewport/world conversions are computed from its transform, projection and the stored screen size.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        private static readonly List<Camera> all = new List<Camera>();

        public Camera() { all.Add(this); }

        // The first enabled, active camera tagged "MainCamera"; null when the loaded scenes have none.
        public static Camera main => Live.FirstOrDefault(c => c.CompareTag("MainCamera"));
        /// <summary>
        /// Returns the main camera at any time in this stub, whereas Unity's current is the camera
        /// being rendered and is meaningful only inside rendering callbacks.
        /// </summary>
        public static Camera current => main;

        private static IEnumerable<Camera> Live
        {
            get
            {
                all.RemoveAll(c => !c);
                return all.Where(c => c.isActiveAndEnabled);
            }
        }

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture { get; set; }

        /// <summary>
        /// Read-only in this stub, unlike Unity's pixelRect, which can also be set.
        /// </summary>
        public Rect pixelRect => new Rect(rect.x * ScreenW, rect.y * ScreenH, PixelSize.x, PixelSize.y);
        public float aspect { get => aspectOverride ?? (PixelSize.y > 0 ? PixelSize.x / PixelSize.y : 1f); set => aspectOverride = value; }
        private float? aspectOverride;

        private float ScreenW => targetTexture != null ? targetTexture.width : Screen.width;
        private float ScreenH => targetTexture != null ? targetTexture.height : Screen.height;
        private Vector2 PixelSize => new Vector2(rect.width * ScreenW, rect.height * ScreenH);

        // Half the height of the view at the given distance in front of the camera.
        private float HalfHeight(float distance) => orthographic ? orthographicSize : Math.Abs(distance) * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float hh = HalfHeight(v.z), hw = hh * aspect;
            var local = new Vector3((v.x - 0.5f) * 2f * hw, (v.y - 0.5f) * 2f * hh, v.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float hh = HalfHeight(local.z), hw = hh * aspect;
            if (hh == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / (2f * hw) + 0.5f, local.y / (2f * hh) + 0.5f, local.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3((s.x - pixelRect.x) / PixelSize.x, (s.y - pixelRect.y) / PixelSize.y, s.z);
        public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * PixelSize.x + pixelRect.x, v.y * PixelSize.y + pixelRect.y, v.z);
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    // The screen the player pretends to have: 1920x1080 unless set (SetResolution, or the setters for tests).
    public static class Screen
    {
        static Screen() { EngineLoop.ResetHooks += Reset; }

        private static int w = 1920, h = 1080;
        /// <summary>
        /// Width and height can be assigned directly in this stub, while Unity's Screen.width and
        /// Screen.height are read-only and change only through the resolution calls.
        /// </summary>
        public static int width { get => w; set => w = value; }
        public static int height { get => h; set => h = value; }
        /// <summary>
        /// Settable in this stub, unlike Unity's Screen.dpi, which is read-only.
        /// </summary>
        public static float dpi { get; set; } = 96f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

        private static void Reset()
        {
            w = 1920; h = 1080; dpi = 96f; orientation = ScreenOrientation.LandscapeLeft; sleepTimeout = SleepTimeout.SystemSetting;
            fullScreen = true; fullScreenMode = FullScreenMode.FullScreenWindow;
        }
    }
}
