/*
 * Turns pointer enter and exit on its UI object into IsHovered changes and OnHoverEnter and
 * OnHoverExit calls; both handlers are virtual so subclasses can extend them.
 */
using System;
using Dorvorio.Core.Watchables;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
    /// <summary>
    /// Base for elements that react to the pointer entering and leaving them.
    /// </summary>
    public class HoverHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public readonly BoolWatchable IsHovered = new BoolWatchable();
        public Action OnHoverEnter;
        public Action OnHoverExit;

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            // IsHovered changes before the callback runs, so listeners reading it see the new
            // value.
            IsHovered.Value = true;
            OnHoverEnter?.Invoke();
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            IsHovered.Value = false;
            OnHoverExit?.Invoke();
        }
    }
}
