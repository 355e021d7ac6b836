using System;

namespace Dorvorio.Core.Watchables
{
    /// <summary>
    /// Watchable flag with extra handlers for turning true and turning false.
    /// </summary>
    public class BoolWatchable : SWatchable<bool>
    {
        /// <summary>
        /// Invoked after each change to true, following OnChanged and OnValueChanged.
        /// </summary>
        public Action OnTrue { get; set; }

        /// <summary>
        /// Invoked after each change to false, following OnChanged and OnValueChanged.
        /// </summary>
        public Action OnFalse { get; set; }

        public BoolWatchable()
        {
        }

        public BoolWatchable(bool initialValue) : base(initialValue)
        {
        }

        public override void Notify()
        {
            base.Notify();
            if (Value)
                OnTrue?.Invoke();
            else
                OnFalse?.Invoke();
        }

        /// <summary>
        /// Flips the value, which always notifies.
        /// </summary>
        public void Toggle()
        {
            Set(!Value);
        }

        public override void RemoveAllListeners()
        {
            base.RemoveAllListeners();
            OnTrue = null;
            OnFalse = null;
        }
    }
}
