// Stand-in for the Unity engine's SystemInfo, LayerMask, Gizmos (no-ops) and the engine's own exceptions.
// SystemInfo.deviceUniqueIdentifier is made once and kept in the data folder, so it is stable across runs.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class SystemInfo
    {
    }

    // Editor drawing aids: nothing is drawn.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
    }

    public class MissingReferenceException : SystemException
    {
        public MissingReferenceException() { }
        public MissingReferenceException(string message) : base(message) { }
        public MissingReferenceException(string message, Exception innerException) : base(message, innerException) { }
    }
}
