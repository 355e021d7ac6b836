/*
 * Wraps a static InputManager behind one object. Mouse position and movement are read fresh on
 * every property access. Each named key or mouse button is an IInputButton fixed at construction,
 * and it forwards its state queries to InputManager with an integer id. Scroll is the exception:
 * it is read from Unity's legacy Input axis rather than InputManager. The object keeps no state
 * beyond those ids, so separate instances give the same answers.
 */
using com.ootii.Input;
using UnityEngine;

namespace Dorvorio.Pres.Input
{
    public class OEInput
    {
        public Vector2 MousePosition => new(InputManager.MouseX, InputManager.MouseY);

        public Vector2 MouseMoveDelta => new(InputManager.MouseXDelta, InputManager.MouseYDelta);
        
        public float ScrollValue => UnityEngine.Input.GetAxis("Mouse ScrollWheel");

        public IInputButton MouseLeft { get; }
        public IInputButton MouseMiddle { get; }
        public IInputButton MouseRight { get; }
        public IInputButton CtrlLeft { get; }
        public IInputButton CtrlRight { get; }
        public IInputButton ShiftLeft { get; }
        public IInputButton ShiftRight { get; }
        public IInputButton LeftArrow { get; }
        public IInputButton RightArrow { get; }
        public IInputButton Escape { get; }
        public IInputButton Enter { get; }
        public IInputButton Z { get; }
        public IInputButton Y { get; }
        public IInputButton L { get; }
        public IInputButton B { get; }
        public IInputButton F { get; }
        public IInputButton G { get; }
        public IInputButton I { get; }
        public IInputButton S { get; }

        /// <summary>
        /// Mouse buttons, modifier keys and arrow keys use raw ids passed on as they are. Letter
        /// keys, Escape and Enter use Unity KeyCode values cast to int. Both kinds go to the same
        /// InputManager queries, so each id must be one InputManager recognises.
        /// </summary>
        public OEInput()
        {
            MouseLeft = new InputButton(0);
            MouseMiddle = new InputButton(2);
            MouseRight = new InputButton(1);
            CtrlLeft = new InputButton(71);
            CtrlRight = new InputButton(70);
            ShiftLeft = new InputButton(69);
            ShiftRight = new InputButton(68);
            LeftArrow = new InputButton(77);
            RightArrow = new InputButton(76);
            Escape = new InputButton((int) KeyCode.Escape);
            Enter = new InputButton((int) KeyCode.Return);
            Z = new InputButton((int) KeyCode.Z);
            Y = new InputButton((int) KeyCode.Y);
            L = new InputButton((int) KeyCode.L);
            B = new InputButton((int) KeyCode.B);
            F = new InputButton((int) KeyCode.F);
            G = new InputButton((int) KeyCode.G);
            I = new InputButton((int) KeyCode.I);
            S = new InputButton((int) KeyCode.S);
        }

        /// <summary>
        /// Being private, it can only be created inside OEInput. Each property queries InputManager
        /// again, so its values change from frame to frame rather than per instance.
        /// </summary>
        private class InputButton : IInputButton
        {
            private readonly int _inputId;

            public InputButton(int inputId)
            {
                _inputId = inputId;
            }

            public bool IsJustPressed => InputManager.IsJustPressed(_inputId);
            public bool IsPressed => InputManager.IsPressed(_inputId);
            public bool IsJustReleased => InputManager.IsJustReleased(_inputId);
            public bool IsJustDoubleReleased => InputManager.IsJustDoubleReleased(_inputId);
            /// <summary>
            /// The double-click property forwards to IsDoublePressed, while the double-release
            /// property uses the matching release query.
            /// </summary>
            public bool IsJustDoubleClicked => InputManager.IsDoublePressed(_inputId);
        }
    }
}
