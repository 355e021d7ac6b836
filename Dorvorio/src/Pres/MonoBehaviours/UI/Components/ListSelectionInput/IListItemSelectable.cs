/*
 * List item contract with a RectTransform, a settable click callback and a toggle for its
 * selected-state visuals.
 */
using System;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput
{
    public interface IListItemSelectable
    {
        RectTransform RectTr { get; }
        Action OnClicked { get; set; }

        void SetSelectedVisuals(bool isSelected);
    }
}
