// Plain stand-in for the Unity engine: the legacy UnityEngine.Input as plain values the player sets.
// No device: the host presses keys and moves the mouse:
//   Input.PressKey(KeyCode.R) / Input.ReleaseKey(KeyCode.R)   held until released
//   Input.TapKey(KeyCode.Return)                               down for one frame, up the next
//   Input.mousePosition = ...
//   Input.Scroll(0.1f)                                         the scroll wheel's axis for one frame
// GetKeyDown/GetMouseButtonDown hold for the frame after the press, GetKeyUp/GetMouseButtonUp for the frame after
// the release; FrameLoop calls EndFrame after each frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Up = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Taps = new HashSet<KeyCode>();
        private static float _scroll;

        public static Vector3 mousePosition { get; set; }

        public static int touchCount => 0;

        public static Touch[] touches => new Touch[0];

        public static Touch GetTouch(int index) => touches[index];

        public static bool anyKeyDown => Down.Count > 0;

        public static bool GetKey(KeyCode key) => Held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);

        public static bool GetKeyUp(KeyCode key) => Up.Contains(key);

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);

        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        /// <summary>Only the scroll wheel ("Mouse ScrollWheel") moves, by what the host scrolls.</summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? _scroll : 0f;

        public static void Scroll(float delta) => _scroll = delta;

        public static void PressKey(KeyCode key)
        {
            if (Held.Add(key)) Down.Add(key);
        }

        public static void ReleaseKey(KeyCode key)
        {
            if (Held.Remove(key)) Up.Add(key);
        }

        public static void TapKey(KeyCode key)
        {
            PressKey(key);
            Taps.Add(key);
        }

        internal static void EndFrame()
        {
            Down.Clear();
            Up.Clear();
            foreach (var key in Taps.ToList()) ReleaseKey(key);
            Taps.Clear();
            _scroll = 0f;
        }

        internal static void Reset()
        {
            Held.Clear();
            Down.Clear();
            Up.Clear();
            Taps.Clear();
            _scroll = 0f;
            mousePosition = Vector3.zero;
        }
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Insert = 277,
        Home = 278,
        End = 279,
        PageUp = 280,
        PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        RightCommand = 309,
        LeftCommand = 310,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }
}
