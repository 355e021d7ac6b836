using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// Registers plain actions on an EventTrigger. Each call adds entries; it does not replace the
    /// ones already there. All return the trigger, so calls can be chained.
    /// </summary>
    public static class EventTriggerExtensions
    {
        public static EventTrigger SetTriggerEvent(this EventTrigger trigger, EventTriggerType type, Action action)
        {
            var entry = new EventTrigger.Entry { eventID = type };
            entry.callback.AddListener(_ => action?.Invoke());
            trigger.triggers.Add(entry);
            return trigger;
        }

        public static EventTrigger SetHoverEvents(this EventTrigger trigger, Action onEnter, Action onExit) =>
            trigger.SetTriggerEvent(EventTriggerType.PointerEnter, onEnter)
                   .SetTriggerEvent(EventTriggerType.PointerExit, onExit);

        /// <summary>
        /// onHover(true) on enter, after the delay if there is one and only if the pointer is still
        /// there; onHover(false) on exit at once.
        /// </summary>
        public static EventTrigger SetHoverEvents(this EventTrigger trigger, Action<bool> onHover, float delay = 0f)
        {
            var hovered = false;
            return trigger.SetHoverEvents(() =>
            {
                hovered = true;
                if (delay <= 0f || !trigger.isActiveAndEnabled) onHover?.Invoke(true);
                else trigger.StartCoroutine(Delayed());
            }, () =>
            {
                hovered = false;
                onHover?.Invoke(false);
            });

            IEnumerator Delayed()
            {
                yield return new WaitForSeconds(delay);
                if (hovered) onHover?.Invoke(true);
            }
        }

        public static EventTrigger SetPointerEvents(this EventTrigger trigger, Action onDown, Action onUp) =>
            trigger.SetTriggerEvent(EventTriggerType.PointerDown, onDown)
                   .SetTriggerEvent(EventTriggerType.PointerUp, onUp);

        public static EventTrigger SetDragEvents(this EventTrigger trigger, Action onBeginDrag, Action onEndDrag) =>
            trigger.SetTriggerEvent(EventTriggerType.BeginDrag, onBeginDrag)
                   .SetTriggerEvent(EventTriggerType.EndDrag, onEndDrag);

        /// <summary>
        /// Drops every entry, so a reused trigger can be wired again from scratch.
        /// </summary>
        public static EventTrigger RemoveAllTriggerEvents(this EventTrigger trigger)
        {
            trigger.triggers.Clear();
            return trigger;
        }
    }
}
