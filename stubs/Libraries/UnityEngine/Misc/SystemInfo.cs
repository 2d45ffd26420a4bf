// Stand-in for the Unity engine's SystemInfo, LayerMask, Gizmos (no-ops) and the engine's own exceptions.
// SystemInfo.deviceUniqueIdentifier is made once and kept in the data folder, so it is stable across runs.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }
    public enum OperatingSystemFamily { Other = 0, MacOSX = 1, Windows = 2, Linux = 3 }

    public static class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";

        public static string deviceUniqueIdentifier
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "device-id.txt");
                if (File.Exists(file))
                {
                    var id = File.ReadAllText(file).Trim();
                    if (id.Length > 0) return id;
                }
                var made = Guid.NewGuid().ToString("N");
                File.WriteAllText(file, made);
                return made;
            }
        }

        public static string deviceModel { get; set; } = "PC";
        public static string deviceName { get; set; } = "Player";
        public static DeviceType deviceType { get; set; } = DeviceType.Desktop;
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static OperatingSystemFamily operatingSystemFamily =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? OperatingSystemFamily.Windows :
            RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? OperatingSystemFamily.MacOSX :
            RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? OperatingSystemFamily.Linux : OperatingSystemFamily.Other;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static int processorCount => Environment.ProcessorCount;
        public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();
        public static int processorFrequency => 0;
        public static string graphicsDeviceName => "None";
        public static string graphicsDeviceVendor => "None";
        public static string graphicsDeviceVersion => "None";
        public static int graphicsMemorySize => 0;
        public static int maxTextureSize => 16384;
        public static float batteryLevel => -1f;
        public static bool supportsVibration => false;
        public static bool supportsAccelerometer => false;
        public static bool supportsGyroscope => false;
        public static bool supportsLocationService => false;
    }

    public struct LayerMask
    {
        private int mask;
        public int value { get => mask; set => mask = value; }
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int v) => new LayerMask { mask = v };

        // The layers Unity always has; others are not defined in a scene built by code.
        private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static string LayerToName(int layer) => layer >= 0 && layer < names.Length ? names[layer] : "";
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);

        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames) { var l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    // Editor drawing aids: nothing is drawn.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawRay(Ray r) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }

    public class UnityException : SystemException
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class MissingReferenceException : SystemException
    {
        public MissingReferenceException() { }
        public MissingReferenceException(string message) : base(message) { }
        public MissingReferenceException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class MissingComponentException : SystemException
    {
        public MissingComponentException() { }
        public MissingComponentException(string message) : base(message) { }
    }

    public class UnassignedReferenceException : SystemException
    {
        public UnassignedReferenceException() { }
        public UnassignedReferenceException(string message) : base(message) { }
    }
}
