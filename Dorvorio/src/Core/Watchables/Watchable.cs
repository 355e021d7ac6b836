using System;
using System.Collections.Generic;

namespace Dorvorio.Core.Watchables
{
    /// <summary>
    /// A value that tells its listeners when it changes. Setting the value it already holds
    /// notifies nobody; SetWithoutNotify changes it silently.
    /// </summary>
    public class Watchable<T> : IWatchable
    {
        private T _value;

        /// <summary>
        /// Invoked with the new value after each change.
        /// </summary>
        public Action<T> OnChanged { get; set; }

        public Action OnValueChanged { get; set; }

        public Watchable()
        {
        }

        public Watchable(T initialValue)
        {
            _value = initialValue;
        }

        public T Value
        {
            get => _value;
            set => Set(value);
        }

        /// <summary>
        /// Stores the value and, when it differs from the current one, invokes OnChanged and then
        /// OnValueChanged.
        /// </summary>
        public void Set(T value)
        {
            if (EqualityComparer<T>.Default.Equals(_value, value))
                return;

            _value = value;
            Notify();
        }

        public void SetWithoutNotify(T value)
        {
            _value = value;
        }

        /// <summary>
        /// Invokes the change handlers with the current value, whether or not it changed.
        /// </summary>
        public virtual void Notify()
        {
            OnChanged?.Invoke(_value);
            OnValueChanged?.Invoke();
        }

        public virtual void RemoveAllListeners()
        {
            OnChanged = null;
            OnValueChanged = null;
        }

        public override string ToString()
        {
            return _value?.ToString();
        }

        public static implicit operator T(Watchable<T> watchable)
        {
            return watchable.Value;
        }
    }
}
