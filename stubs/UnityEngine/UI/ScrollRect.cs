// Plain stand-in for Unity UI's ScrollRect: content, viewport and the vertical scroll position as values
// (no scrolling motion); onValueChanged when the position changes.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public enum ScrollbarVisibility
        {
            AutoHide
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        private float m_VerticalPosition = 1f;

        public RectTransform content
        {
            get => m_Content;
            set => m_Content = value;
        }

        public RectTransform viewport
        {
            get => m_Viewport;
            set => m_Viewport = value;
        }

        /// <summary>
        /// AutoHide by default here; Unity defaults to Permanent.
        /// </summary>
        public ScrollbarVisibility verticalScrollbarVisibility { get; set; }
        public float verticalScrollbarSpacing { get; set; }
        public float horizontalScrollbarSpacing { get; set; }

        public float scrollSensitivity { get; set; } = 1f;

        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        /// <summary>1 is the top, 0 the bottom.</summary>
        public float verticalNormalizedPosition
        {
            get => m_VerticalPosition;
            set
            {
                if (m_VerticalPosition == value)
                {
                    return;
                }
                m_VerticalPosition = value;
                // Fires at once with x as 0; Unity fires it in LateUpdate with the content's full
                // normalizedPosition.
                onValueChanged.Invoke(new Vector2(0f, value));
            }
        }
    }
}
