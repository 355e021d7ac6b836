/*
 * Turns the pointer and key state read through OEInput into app-level signals once a frame. Update
 * first runs the due delayed calls. It then sorts the pointer into over map, over UI or outside
 * the window, and refreshes the Ctrl, mouse-move and scroll watchables. Next it raises cancel on
 * Escape and handles presses and releases, and only after that rebuilds the hover stack, so click
 * handling sees the stack built in the previous frame. The static members expose pointer state to
 * other code, while the delayed-call, click-outside and one-shot press lists are instance state
 * that Update drains. The object in edit mode gets EditUpdate last in each frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.Map.MapTools.Interfaces;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using Mapbox.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dorvorio.Pres.Input
{
    /// <summary>
    /// Reads the pointer and keys once a frame and hands them on: the map hover stack and map
    /// clicks, click-outside handlers, the object in edit mode, cursors, and the frame and time
    /// delayed calls the rest of the app queues here. Created under "Managers" on first use, so it
    /// works from the start of the scene.
    /// </summary>
    public class InputHandler : AbstractManager
    {
        /// <summary>
        /// Set once per frame in Update: outside the screen rect comes first, then over UI when the
        /// event system reports a UI object under the pointer, and otherwise over the map.
        /// </summary>
        public enum Space
        {
            OverMap,
            OverUi,
            OutsideWindow
        }

        /// <summary>
        /// Setting a shape here only records it in CurrentCursor.
        /// </summary>
        public enum MouseSprite
        {
            Idle,
            ScaleVertical,
            ScaleHorizontal,
            ScaleDiagonalDown,
            ScaleDiagonalUp
        }

        /// <summary>
        /// Pointer travel in pixels from the press below which the press still counts as a click.
        /// </summary>
        private const float DragThreshold = 5f;
        /// <summary>
        /// Seconds a left press that started over the map must be held, without passing the drag
        /// threshold, before the top hovered object gets LongPress.
        /// </summary>
        private const float LongPressTime = 0.5f;
        /// <summary>
        /// Seconds without scroll input before IsScrolling turns false, so it stays true across
        /// short gaps between scroll frames.
        /// </summary>
        private const float ScrollHoldTime = 0.1f;
        private const float MouseMoveGraphicsTime = 2f;

        private static InputHandler _instance;
        public static InputHandler Instance => GetInstance(ref _instance);

        public static OEInput Input { get; private set; }

        /// <summary>
        /// Before Init has created OEInput this falls back to Unity's legacy input position, and
        /// MouseMoveDelta below falls back to zero.
        /// </summary>
        public static Vector2 MousePosition => Input?.MousePosition ?? (Vector2) UnityEngine.Input.mousePosition;
        public static Vector2 MouseMoveDelta => Input?.MouseMoveDelta ?? Vector2.zero;

        /// <summary>
        /// Position at the last left press minus the current position, so a drag to the right
        /// gives a negative x.
        /// </summary>
        public static Vector2 MouseDragDelta => Input != null && Input.MouseLeft.IsPressed ? _pressPosition - MousePosition : Vector2.zero;

        /// <summary>
        /// Casts the pointer through the map manager's screen ray into the world, then converts
        /// that world point to latitude and longitude.
        /// </summary>
        public static Vector2d MousePositionLatLong =>
            MapManager.Instance.WorldToGeoPosition(MapManager.Instance.ScreenRayToWorldPosition(MousePosition));

        /// <summary>
        /// Stays outside the window until the first Update with OEInput present classifies the
        /// pointer.
        /// </summary>
        public static Space MouseSpace { get; private set; } = Space.OutsideWindow;
        public static bool IsOverMap => MouseSpace == Space.OverMap;
        public static bool IsOverUi => MouseSpace == Space.OverUi;

        /// <summary>
        /// True while a mouse button that was pressed over the map is held.
        /// </summary>
        public static bool DraggingMap { get; private set; }

        /// <summary>
        /// True until the pointer moves past the drag threshold after the last left press.
        /// </summary>
        public static bool IsNonDrag { get; private set; } = true;

        public static readonly BoolWatchable IsScrolling = new BoolWatchable();
        public static readonly BoolWatchable CtrlIsPressed = new BoolWatchable();

        /// <summary>
        /// The stack is sorted by ascending order index, so the first element is the top object;
        /// null when nothing is hovered.
        /// </summary>
        public static MapObject TopHoveredMapObject => _hoverStack.FirstOrDefault();
        /// <summary>
        /// Raised with the new array whenever the hovered set or its order changes, after the exit
        /// and enter calls have run.
        /// </summary>
        public static Action<IEnumerable<MapObject>> OnMapObjectHoverStackChanged;

        public static Action OnPointerDown;
        public static Action OnPointerUp;
        /// <summary>
        /// Raised after a left click that started and ended over the map with no drag and no long
        /// press, whether or not an object was under it.
        /// </summary>
        public static Action OnMapClick;

        public static MouseSprite CurrentCursor { get; private set; }

        /// <summary>
        /// Raised on every frame with a nonzero scroll value and passes no value; subscribers read
        /// the amount from Input.
        /// </summary>
        public Action OnScrollWheel;
        public Action OnCancel;

        /// <summary>
        /// True while the mouse has moved within the last two seconds.
        /// </summary>
        public readonly BoolWatchable MouseMoveGraphicsVisible = new BoolWatchable();

        /// <summary>
        /// Replaced as a whole, never changed in place, and static so that TopHoveredMapObject can
        /// read it.
        /// </summary>
        private static MapObject[] _hoverStack = new MapObject[0];
        /// <summary>
        /// Pointer position at the last left press, used by the drag threshold test and by
        /// MouseDragDelta.
        /// </summary>
        private static Vector2 _pressPosition;

        private bool _inited;
        /// <summary>
        /// Whether the latest press of any button began over the map. It is kept until the next
        /// press, so a drag that leaves the map keeps DraggingMap true.
        /// </summary>
        private bool _pressedOverMap;
        private float _pressTime;
        /// <summary>
        /// Makes LongPress fire once per press and stops the release that follows from counting as
        /// a click.
        /// </summary>
        private bool _longPressed;
        private float _lastScrollTime;
        private float _lastMoveTime;
        private IEditable _editing;

        /// <summary>
        /// Frame calls hold an absolute due frame and timer calls hold an absolute Time.time; the
        /// keyed dictionaries allow one pending call per key.
        /// </summary>
        private readonly List<(int frame, Action action)> _frameCalls = new List<(int, Action)>();
        private readonly Dictionary<string, (int frame, Action action)> _frameIdCalls = new Dictionary<string, (int, Action)>();
        private readonly List<(float time, Action action)> _timerCalls = new List<(float, Action)>();
        private readonly Dictionary<string, (float time, Action action)> _timerIdCalls = new Dictionary<string, (float, Action)>();
        private readonly List<(Action action, RectTransform[] inside)> _clickOutside = new List<(Action, RectTransform[])>();
        private readonly List<Action> _nextPointerDown = new List<Action>();
        private readonly List<Action> _nextPointerRelease = new List<Action>();

        protected override void Init()
        {
            // Keeps one OEInput even when Init runs again, for example from Awake.
            if (_inited) return;
            _inited = true;
            Input = new OEInput();
        }

        private void Awake() => Init();

        #region Delayed calls

        public void CallNextFrame(Action action, int frames = 1)
        {
            // Due frames are absolute. At frame 100 with frames 3 the call is due at 103. With
            // frames 0 the due frame would be 100, and a call queued before this Update would run
            // in the same frame; Max lifts it to 101.
            _frameCalls.Add((Time.frameCount + Mathf.Max(1, frames), action));
        }

        /// <summary>
        /// Debounced per key: of the calls made under one key before the next frame, only the last
        /// runs.
        /// </summary>
        public void CallNextFrameId(string id, Action action)
        {
            _frameIdCalls[id] = (Time.frameCount + 1, action);
        }

        public void CallTimer(float seconds, Action action)
        {
            // Uses scaled game time. A zero or negative delay runs on the next Update.
            _timerCalls.Add((Time.time + seconds, action));
        }

        /// <summary>
        /// Debounced per key: a new call restarts the timer and replaces the action.
        /// </summary>
        public void CallTimerId(string id, float seconds, Action action)
        {
            _timerIdCalls[id] = (Time.time + seconds, action);
        }

        private void RunDelayedCalls()
        {
            var frame = Time.frameCount;
            var time = Time.time;
            // Everything due is collected first and invoked afterwards, so calls queued by a
            // running action wait for the next Update even if already due. Order: plain frame
            // calls in queue order, keyed frame calls, plain timers, then keyed timers.
            var due = new List<Action>();

            due.AddRange(_frameCalls.Where(c => c.frame <= frame).Select(c => c.action));
            _frameCalls.RemoveAll(c => c.frame <= frame);
            // ToArray copies the due entries so the dictionary can be changed inside the loop.
            foreach (var (id, call) in _frameIdCalls.Where(c => c.Value.frame <= frame).ToArray())
            {
                due.Add(call.action);
                _frameIdCalls.Remove(id);
            }

            due.AddRange(_timerCalls.Where(c => c.time <= time).Select(c => c.action));
            _timerCalls.RemoveAll(c => c.time <= time);
            foreach (var (id, call) in _timerIdCalls.Where(c => c.Value.time <= time).ToArray())
            {
                due.Add(call.action);
                _timerIdCalls.Remove(id);
            }

            // One failing call is logged and does not stop the others.
            foreach (var action in due)
                Invoke(action);
        }

        /// <summary>
        /// Null actions are skipped, and an exception is logged with Debug.LogException instead of
        /// escaping into Update.
        /// </summary>
        private static void Invoke(Action action)
        {
            try
            {
                action?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        #endregion

        #region Pointer subscriptions

        /// <summary>
        /// The action runs on the next left press that lands outside all the given rects (null
        /// entries are skipped), and is then dropped. Setting the same action again replaces its
        /// rects.
        /// </summary>
        public void SetClickOutside(Action action, params RectTransform[] inside)
        {
            _clickOutside.RemoveAll(c => c.action == action);
            // A null rect array becomes empty, so that handler fires on the next left press
            // anywhere.
            _clickOutside.Add((action, inside ?? new RectTransform[0]));
        }

        /// <summary>
        /// Drops the click-outside handlers that list the rect, running them first if asked.
        /// </summary>
        public void DeactivateClickOutside(RectTransform inside, bool invokeCallAction = false)
        {
            // A handler is dropped when this rect is any one of its rects, even if it lists others
            // too.
            var removed = _clickOutside.Where(c => c.inside.Contains(inside)).ToArray();
            _clickOutside.RemoveAll(c => c.inside.Contains(inside));
            if (!invokeCallAction) return;
            foreach (var click in removed)
                Invoke(click.action);
        }

        public void SubscribeNextPointerDown(Action action) => _nextPointerDown.Add(action);

        public void SubscribeNextPointerRelease(Action action) => _nextPointerRelease.Add(action);

        /// <summary>
        /// The pointer counts as inside when the rect's own Intersects test passes, or when a UI
        /// raycast hits an object parented under the rect, which covers children drawn past its
        /// bounds. Null or inactive rects never count.
        /// </summary>
        private static bool PointerInside(RectTransform rectTr)
        {
            if (rectTr == null || !rectTr.gameObject.activeInHierarchy) return false;
            if (rectTr.Intersects(MousePosition)) return true;
            if (EventSystem.current == null) return false;
            var hits = new List<RaycastResult>();
            EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = MousePosition }, hits);
            return hits.Any(h => h.gameObject != null && h.gameObject.transform.IsChildOf(rectTr));
        }

        private void RunClickOutside()
        {
            // Iterates a copy because handlers are removed inside the loop and a running handler
            // may add new ones.
            foreach (var click in _clickOutside.ToArray())
            {
                if (click.inside.Any(PointerInside)) continue;
                _clickOutside.Remove(click);
                Invoke(click.action);
            }
        }

        private static void RunAndClear(List<Action> actions)
        {
            // Copies and clears before running, so an action that subscribes again waits for the
            // next press instead of running now.
            var toRun = actions.ToArray();
            actions.Clear();
            foreach (var action in toRun)
                Invoke(action);
        }

        #endregion

        #region Editing

        /// <summary>
        /// Finishes the object being edited, if another, and starts editing this one if it allows
        /// it.
        /// </summary>
        public void SetToEdit(IEditable editable)
        {
            // Selecting the current object again does nothing, so it is not ended and restarted.
            if (_editing == editable) return;
            FinishEdit();
            // The previous object is already finished here, so a null or refused editable leaves
            // nothing in edit mode.
            if (editable == null || !editable.CanSetToEdit()) return;
            _editing = editable;
            _editing.EditStart();
        }

        public void FinishEdit()
        {
            // _editing is cleared before EditEnd, so an EditEnd that calls back into SetToEdit or
            // FinishEdit cannot end the same object twice.
            var editing = _editing;
            _editing = null;
            editing?.EditEnd();
        }

        #endregion

        #region Cursors

        public static void SetCursor(MouseSprite sprite) => CurrentCursor = sprite;

        public static void SetIdleCursor() => SetCursor(MouseSprite.Idle);

        public static void SetScaleCursor(CornerAlignment alignment)
        {
            // Opposite corners share a diagonal: TopLeft and BottomRight take the down diagonal,
            // TopRight and BottomLeft the up one. Any other value falls back to idle.
            switch (alignment)
            {
                case CornerAlignment.Top:
                case CornerAlignment.Bottom:
                    SetCursor(MouseSprite.ScaleVertical);
                    break;
                case CornerAlignment.Left:
                case CornerAlignment.Right:
                    SetCursor(MouseSprite.ScaleHorizontal);
                    break;
                case CornerAlignment.TopLeft:
                case CornerAlignment.BottomRight:
                    SetCursor(MouseSprite.ScaleDiagonalDown);
                    break;
                case CornerAlignment.TopRight:
                case CornerAlignment.BottomLeft:
                    SetCursor(MouseSprite.ScaleDiagonalUp);
                    break;
                default:
                    SetIdleCursor();
                    break;
            }
        }

        #endregion

        private void Update()
        {
            RunDelayedCalls();
            // Delayed calls run even before OEInput exists, but all input handling waits for it.
            if (Input == null) return;

            var position = MousePosition;
            // Edges count as inside, so x equal to Screen.width is still in the window.
            var insideWindow = position.x >= 0 && position.y >= 0 && position.x <= Screen.width && position.y <= Screen.height;
            MouseSpace = !insideWindow ? Space.OutsideWindow
                : EventSystem.current != null && EventSystem.current.IsPointerOverGameObject() ? Space.OverUi
                : Space.OverMap;

            CtrlIsPressed.Value = Input.CtrlLeft.IsPressed || Input.CtrlRight.IsPressed;

            // Each frame with movement restarts the two-second window. Visibility drops on the
            // first still frame more than two seconds after the last movement.
            if (MouseMoveDelta != Vector2.zero)
            {
                _lastMoveTime = Time.time;
                MouseMoveGraphicsVisible.Value = true;
            }
            else if (Time.time - _lastMoveTime > MouseMoveGraphicsTime)
                MouseMoveGraphicsVisible.Value = false;

            if (Input.ScrollValue != 0)
            {
                _lastScrollTime = Time.time;
                IsScrolling.Value = true;
                OnScrollWheel?.Invoke();
            }
            else if (Time.time - _lastScrollTime > ScrollHoldTime)
                IsScrolling.Value = false;

            if (Input.Escape.IsJustPressed)
                OnCancel?.Invoke();

            UpdatePointer();
            UpdateHoverStack();

            _editing?.EditUpdate();
        }

        private void UpdatePointer()
        {
            var anyPressed = Input.MouseLeft.IsPressed || Input.MouseRight.IsPressed || Input.MouseMiddle.IsPressed;
            // A press of any of the three buttons decides _pressedOverMap again. A right press
            // over the UI while the left is held over the map therefore ends DraggingMap.
            if (Input.MouseLeft.IsJustPressed || Input.MouseRight.IsJustPressed || Input.MouseMiddle.IsJustPressed)
                _pressedOverMap = IsOverMap;
            DraggingMap = anyPressed && _pressedOverMap;

            if (Input.MouseLeft.IsJustPressed)
            {
                _pressPosition = MousePosition;
                _pressTime = Time.time;
                _longPressed = false;
                IsNonDrag = true;
                // Order on a left press: the OnPointerDown event, then the one-shot down
                // subscribers, then the click-outside handlers.
                OnPointerDown?.Invoke();
                RunAndClear(_nextPointerDown);
                RunClickOutside();
            }

            // Once past the threshold, IsNonDrag stays false until the next left press, even if
            // the pointer comes back. A press at (100,100) moved to (104,103) is 5 pixels away,
            // which is not more than 5, so it is still a click. At (104,104) it is about 5.66
            // pixels away, so it is a drag.
            if (Input.MouseLeft.IsPressed && (MousePosition - _pressPosition).magnitude > DragThreshold)
                IsNonDrag = false;

            // Fires once when the held, undragged press over the map passes the long-press time.
            // With nothing hovered the call is skipped.
            if (Input.MouseLeft.IsPressed && IsNonDrag && !_longPressed && _pressedOverMap &&
                Time.time - _pressTime > LongPressTime)
            {
                _longPressed = true;
                ((IClickable) TopHoveredMapObject)?.LongPress();
            }

            if (Input.MouseLeft.IsJustReleased)
            {
                OnPointerUp?.Invoke();
                RunAndClear(_nextPointerRelease);
                // A map click needs the press and the release both over the map, no drag and no
                // long press. OnPointerUp and the release subscribers run whether or not this test
                // passes.
                if (_pressedOverMap && IsOverMap && IsNonDrag && !_longPressed)
                {
                    IClickable clicked = TopHoveredMapObject;
                    // The second release of a double click calls DoubleClick instead of Click.
                    if (Input.MouseLeft.IsJustDoubleReleased)
                        clicked?.DoubleClick();
                    else
                        clicked?.Click();
                    OnMapClick?.Invoke();
                }
            }
        }

        /// <summary>
        /// The objects under the pointer, top first (lowest layer order index); empty while off the
        /// map or before the scene has finished starting.
        /// </summary>
        private void UpdateHoverStack()
        {
            // While the map is dragged the previous stack is kept, so objects are not exited and
            // entered again as the map moves under the pointer.
            var stack = IsOverMap && !DraggingMap && SceneInitBase.InitializationFinished
                ? ContentManager.Instance.GetAtPoint(MousePosition).OrderBy(m => m.Layer.Settings.OrderIndex).ToArray()
                : DraggingMap ? _hoverStack : new MapObject[0];

            // SequenceEqual also compares order, so a reorder alone raises the change event
            // without any exit or enter calls.
            if (!stack.SequenceEqual(_hoverStack))
            {
                // Objects that left get HoverExit before new ones get HoverEnter.
                foreach (IClickable left in _hoverStack.Except(stack))
                    left.HoverExit();
                foreach (IClickable entered in stack.Except(_hoverStack))
                    entered.HoverEnter();

                _hoverStack = stack;
                OnMapObjectHoverStackChanged?.Invoke(_hoverStack);
            }

            // Every object in the stack gets Hover on each frame, even when the stack is unchanged
            // and while dragging.
            foreach (IClickable hovered in stack)
                hovered.Hover();
        }
    }
}
