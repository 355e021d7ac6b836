/*
 * Draggable UI with an init that takes a Button, a Drag step, a dragging flag and the mouse data
 * captured at click.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Dockables
{
    public interface IDraggableUi
    {
        bool IsDragged { get; }
        Vector3 MouseOffsetOnClick { get; }
        Vector3 MousePositonOnClick { get; }

        void InitDrag(Button dragTarget);
        void Drag();
    }
}
