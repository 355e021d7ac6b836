using System;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Input;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
    /// <summary>
    /// A flag that follows the value it is set to after a delay (one for turning on, one for
    /// turning off). Setting it back before the delay has passed cancels the change, so brief hover
    /// flickers do not show.
    /// </summary>
    public class DelayedBool
    {
        public readonly BoolWatchable IsOn = new BoolWatchable();

        private readonly float _onDelay;
        private readonly float _offDelay;
        private readonly string _timerId = $"DelayedBool_{Guid.NewGuid()}";
        private bool _target;

        public DelayedBool(float onDelay, float offDelay)
        {
            _onDelay = onDelay;
            _offDelay = offDelay;
        }

        /// <summary>
        /// With restartDelay, asking again for a change already on its way starts its delay anew.
        /// </summary>
        public void Set(bool value, bool restartDelay = false)
        {
            if (value == _target && !restartDelay) return;
            _target = value;

            if (value == IsOn.Value)
            {
                InputHandler.Instance.CallTimerId(_timerId, 0, () => { });
                return;
            }

            InputHandler.Instance.CallTimerId(_timerId, value ? _onDelay : _offDelay, () => IsOn.Value = value);
        }

        public static implicit operator bool(DelayedBool delayedBool) => delayedBool.IsOn.Value;
    }
}
