/*
 * Relays Unity UI pointer events on its object: a click invokes OnClick, and enter and exit set
 * IsHovered for watchers.
 */
using System;
using Dorvorio.Core.Watchables;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
    /// <summary>
    /// Reports clicks on its object and whether the pointer is over it.
    /// </summary>
    public class ClickHandler : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public readonly BoolWatchable IsHovered = new BoolWatchable();
        public Action OnClick;

        public void OnPointerClick(PointerEventData eventData) => OnClick?.Invoke();

        public void OnPointerEnter(PointerEventData eventData) => IsHovered.Value = true;

        public void OnPointerExit(PointerEventData eventData) => IsHovered.Value = false;

        /// <summary>
        /// Clears hover when the object is disabled, so IsHovered does not stay true while hidden.
        /// </summary>
        private void OnDisable() => IsHovered.Value = false;
    }
}
