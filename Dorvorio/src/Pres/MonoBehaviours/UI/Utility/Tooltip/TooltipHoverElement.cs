/*
 * Shows its State as a tooltip while the pointer is over the element and removes it on exit or
 * when the element is disabled, through the handle that Tooltip returns.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Tooltip
{
    public class TooltipHoverElement : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public TooltipState State;

        private TooltipUser _tooltip;

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Each enter pushes a new user and replaces the stored handle.
            _tooltip = Tooltip.SetTooltip(State);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _tooltip?.Kill();
        }

        [UsedImplicitly]
        void OnDisable()
        {
            // Kills the tooltip on disable too, so it does not stay on screen if the element is
            // hidden while hovered; killing twice changes nothing.
            _tooltip?.Kill();
        }
    }
}
