// Plain stand-in for Unity UI's Toggle: isOn as a value, onValueChanged when it really changes, a click
// flips it. A toggle starts on, as Unity's does; one in a ToggleGroup switches the group's others off.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        private bool m_IsOn = true;

        // Its ToggleGroup, copied with the toggle: the scene fill sets it for grouped toggles (SceneFill.cs).
        internal ToggleGroup m_Group;

        public Graphic graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => m_IsOn;
            set => Set(value, true);
        }

        /// <summary>The scene has one toggle of a group on: one that is on when it comes in switches the others off.</summary>
        protected override void OnEnable()
        {
            if (m_IsOn)
            {
                foreach (var other in Others())
                {
                    other.Set(false, false);
                }
            }
        }

        /// <summary>The other toggles of its group, where it is in an active one.</summary>
        private IEnumerable<Toggle> Others() => m_Group != null && m_Group.isActiveAndEnabled && IsActive()
            ? m_Group.GetComponentsInChildren<Toggle>().Where(t => t != this && t.m_Group == m_Group)
            : Enumerable.Empty<Toggle>();

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value)
            {
                return;
            }
            // In a group, the one on stays on until another is switched on, which switches the others off.
            var others = Others().ToList();
            if (!value && others.Count > 0 && !others.Any(t => t.m_IsOn))
            {
                return;
            }
            m_IsOn = value;
            if (value)
            {
                others.ForEach(t => t.Set(false, sendCallback));
            }
            if (sendCallback)
            {
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }
}
