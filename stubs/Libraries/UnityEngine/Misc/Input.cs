// Stand-in for the Unity engine's Input (keys, mouse, touches, axes), KeyCode, Touch, Cursor and
// GUIUtility.systemCopyBuffer. No device is read: tests and the player simulate input, which takes effect
// at the start of the next frame (GetKeyDown/GetMouseButtonDown/touches hold for exactly that frame).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Unity's key codes (same numbers).
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        RightAlt = 307, LeftAlt = 308, RightCommand = 309, LeftCommand = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313,
        Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329,
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get; set; }
    }

    public static class Input
    {
        // State seen by the game during the current frame.
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        private static readonly Touch[] currentTouches = Array.Empty<Touch>();
        private static Vector3 mouse;

        // What the simulation queued for the next frame.
        private static readonly List<(KeyCode key, bool press)> pendingKeys = new List<(KeyCode, bool)>();
        private static Vector3? pendingMouse;

        static Input()
        {
            EngineLoop.EarlyUpdate += BeginFrame;
            EngineLoop.BusySources.Add(() => pendingKeys.Count > 0 || pendingMouse.HasValue);
            EngineLoop.ResetHooks += Reset;
        }

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition => mouse;
        public static bool anyKey => held.Count > 0;
        public static int touchCount => currentTouches.Length;
        public static Touch GetTouch(int index) => currentTouches[index];

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKey(string name) => GetKey(KeyFromName(name));
        public static bool GetKeyDown(string name) => GetKeyDown(KeyFromName(name));
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        private static KeyCode KeyFromName(string name)
        {
            name = name.Trim().ToLowerInvariant();
            if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
            if (name == "enter" || name == "return") return KeyCode.Return;
            return Enum.TryParse<KeyCode>(name.Replace(" ", ""), true, out var k) ? k : KeyCode.None;
        }

        // --- Simulation (tests and the player) -------------------------------------------------------------

        // The key goes down at the next frame (GetKeyDown true for that frame) and stays held until SimulateKeyUp.
        public static void SimulateKeyDown(KeyCode key) => pendingKeys.Add((key, true));
        // The key goes up at the next frame (GetKeyUp true for that frame).
        public static void SimulateKeyUp(KeyCode key) => pendingKeys.Add((key, false));

        public static void SimulateMousePosition(Vector2 position) => pendingMouse = position;
        public static void SimulateMouseButtonDown(int button, Vector2 position) { pendingMouse = position; SimulateKeyDown(KeyCode.Mouse0 + button); }
        public static void SimulateMouseButtonUp(int button) => SimulateKeyUp(KeyCode.Mouse0 + button);

        // Runs at the start of each frame: applies what was queued, one key transition per key per frame.
        private static void BeginFrame()
        {
            down.Clear(); up.Clear();
            var applied = new HashSet<KeyCode>();
            var later = new List<(KeyCode, bool)>();
            foreach (var (key, press) in pendingKeys)
            {
                if (applied.Contains(key)) { later.Add((key, press)); continue; }
                applied.Add(key);
                if (press) { if (held.Add(key)) down.Add(key); }
                else if (held.Remove(key)) up.Add(key);
            }
            pendingKeys.Clear();
            pendingKeys.AddRange(later);
            if (pendingMouse.HasValue) { mouse = pendingMouse.Value; pendingMouse = null; }
        }

        private static void Reset()
        {
            held.Clear(); down.Clear(); up.Clear(); pendingKeys.Clear();
            pendingMouse = null; mouse = Vector3.zero;
            multiTouchEnabled = true;
        }
    }

    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    // The cursor keeps what was set, for tests to read back.
    public static class Cursor
    {
        public static Texture2D texture { get; private set; }
        public static Vector2 hotspot { get; private set; }
        public static CursorMode mode { get; private set; }
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Cursor.texture = texture; Cursor.hotspot = hotspot; mode = cursorMode;
        }
    }

    // The clipboard, kept in memory.
    public partial class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }
}
