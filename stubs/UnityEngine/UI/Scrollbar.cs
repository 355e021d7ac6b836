// Plain stand-in for Unity UI's Scrollbar: value and size as values, onValueChanged when value changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        private float m_Value;
        private float m_Size = 0.2f;

        public ScrollEvent onValueChanged = new ScrollEvent();

        public float value
        {
            get => m_Value;
            set
            {
                var newValue = Math.Clamp(value, 0f, 1f);
                if (m_Value == newValue)
                {
                    return;
                }
                m_Value = newValue;
                onValueChanged.Invoke(newValue);
            }
        }

        public float size
        {
            get => m_Size;
            set => m_Size = Math.Clamp(value, 0f, 1f);
        }
    }
}
