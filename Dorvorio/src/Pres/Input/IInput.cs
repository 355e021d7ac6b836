using UnityEngine;

namespace Dorvorio.Pres.Input
{
    // It's up to the implementation to make sure the IInputButton.IsDown
    // etc. is only checked when actually relevant. In Unity Input system,
    // they check only if the game and window are focused.
    public interface IInput
    {
        /// <summary>
        /// Screen position of the pointer.
        /// </summary>
        public Vector2 MousePosition { get; }

        /// <summary>
        /// Scroll amount for the current frame.
        /// </summary>
        public float ScrollValue { get; }
        public IInputButton MouseLeft { get; }
        public IInputButton MouseMiddle { get; }
        public IInputButton MouseRight { get; }

        /// <summary>
        /// Left and right modifier keys are separate, so a check for Ctrl has to test both.
        /// </summary>
        public IInputButton CtrlLeft { get; }
        public IInputButton CtrlRight { get; }
        public IInputButton ShiftLeft { get; }
        public IInputButton ShiftRight { get; }

        public IInputButton LeftArrow { get; }
        public IInputButton RightArrow { get; }

        public IInputButton Escape { get; }
        public IInputButton Enter { get; }

        /// <summary>
        /// Single letter keys used as shortcuts for the tools.
        /// </summary>
        public IInputButton Z { get; }
        public IInputButton Y { get; }
        public IInputButton L { get; }
        public IInputButton B { get; }
        public IInputButton F { get; }
        public IInputButton I { get; }
        public IInputButton S { get; }
    }
}
