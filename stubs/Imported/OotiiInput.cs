// Stand-in for ootii's Input Manager (com.ootii.Input): reads the mouse and keys from the UnityEngine
// Input stand-in. Ids 0-2 are the mouse buttons, 68-71 and 76-77 ootii's ids for Shift, Ctrl and the
// arrows, any other id a KeyCode value.
using System.Collections.Generic;
using UnityEngine;

namespace com.ootii.Input
{
    public static class InputManager
    {
        /// <summary>Longest time in seconds between two presses (or releases) that makes a double.</summary>
        public const float DoubleTime = 0.3f;

        private static readonly Dictionary<int, KeyCode> _ootiiKeys = new Dictionary<int, KeyCode>
        {
            { 68, KeyCode.RightShift },
            { 69, KeyCode.LeftShift },
            { 70, KeyCode.RightControl },
            { 71, KeyCode.LeftControl },
            { 76, KeyCode.RightArrow },
            { 77, KeyCode.LeftArrow }
        };

        private static readonly Dictionary<int, History> _history = new Dictionary<int, History>();
        private static int _mouseFrame = -1;
        private static Vector3 _lastMousePosition;
        private static Vector3 _mouseDelta;

        public static float MouseX => UnityEngine.Input.mousePosition.x;
        public static float MouseY => UnityEngine.Input.mousePosition.y;
        public static float MouseXDelta => MouseDelta.x;
        public static float MouseYDelta => MouseDelta.y;

        public static bool IsPressed(int id)
            => IsMouse(id) ? UnityEngine.Input.GetMouseButton(id) : UnityEngine.Input.GetKey(ToKey(id));

        public static bool IsJustPressed(int id)
            => IsMouse(id) ? UnityEngine.Input.GetMouseButtonDown(id) : UnityEngine.Input.GetKeyDown(ToKey(id));

        public static bool IsJustReleased(int id)
            => IsMouse(id) ? UnityEngine.Input.GetMouseButtonUp(id) : UnityEngine.Input.GetKeyUp(ToKey(id));

        /// <summary>True on the frame of a press that follows the previous press within DoubleTime.</summary>
        public static bool IsDoublePressed(int id)
        {
            var history = Track(id);
            return IsJustPressed(id) && history.PreviousPress >= 0f && history.LastPress - history.PreviousPress <= DoubleTime;
        }

        /// <summary>True on the frame of a release that follows the previous release within DoubleTime.</summary>
        public static bool IsJustDoubleReleased(int id)
        {
            var history = Track(id);
            return IsJustReleased(id) && history.PreviousRelease >= 0f && history.LastRelease - history.PreviousRelease <= DoubleTime;
        }

        private static bool IsMouse(int id) => id >= 0 && id <= 2;

        private static KeyCode ToKey(int id) => _ootiiKeys.TryGetValue(id, out var key) ? key : (KeyCode)id;

        private static Vector3 MouseDelta
        {
            get
            {
                if (_mouseFrame != Time.frameCount)
                {
                    var position = UnityEngine.Input.mousePosition;
                    _mouseDelta = _mouseFrame < 0 ? Vector3.zero : position - _lastMousePosition;
                    _lastMousePosition = position;
                    _mouseFrame = Time.frameCount;
                }
                return _mouseDelta;
            }
        }

        /// <summary>Records this frame's press or release of the id (once a frame, as it is asked).</summary>
        private static History Track(int id)
        {
            if (!_history.TryGetValue(id, out var history))
            {
                history = new History();
                _history[id] = history;
            }
            if (history.Frame == Time.frameCount) return history;
            history.Frame = Time.frameCount;
            if (IsJustPressed(id))
            {
                history.PreviousPress = history.LastPress;
                history.LastPress = Time.time;
            }
            if (IsJustReleased(id))
            {
                history.PreviousRelease = history.LastRelease;
                history.LastRelease = Time.time;
            }
            return history;
        }

        private class History
        {
            public int Frame = -1;
            public float LastPress = -1f;
            public float PreviousPress = -1f;
            public float LastRelease = -1f;
            public float PreviousRelease = -1f;
        }
    }
}
