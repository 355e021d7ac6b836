using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
    /// <summary>
    /// A list item that can be moved up or down with buttons or by dragging.
    /// </summary>
    public interface IRearrangableItem
    {
        Button MoveUpButton { get; }            // Return null if not available
        Button MoveDownButton { get; }          // Return null if not available

        // CAUTION: This is null whenever the item is deactivated first time it was activated in the app/game!
        // This is because OnPointerDown etc. of EventTrigger is defined in Start or Awake
        EventTrigger GrabTrigger { get; }
        /// <summary>
        /// The RectTransform that is moved when the list is rearranged.
        /// </summary>
        RectTransform RectTr { get; }

        void SetIsGrabbedVisuals(bool isGrabbed);
        /// <summary>
        /// Called when the item goes back to the pool, so any grabbed state should be reset here.
        /// </summary>
        void OnReturnedToPool();
    }
}
