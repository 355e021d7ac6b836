/*
 * Connects major elements to a fixed, hand-placed set of molecule tiles rather than creating
 * tiles. The position of an element in CuttingsXrfLog.AvailableMolecules selects the tile at the
 * same index in _fixedInputLayout, so the two arrays must match in order and length. It also
 * passes per-element value ratios to the tiles and toggles their display.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Elements;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;
using Dorvorio.Pres.Theme;
using Sirenix.Utilities;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Widgets
{
    public class MoleculesSelectionInput : AbstractListSelectionInput<MajorElement, MoleculeInput>
    {
        [SerializeField] private MoleculeInput[] _fixedInputLayout;
        
        public void SetLayout(MajorElement[] elements)
        {
            InitLayout(elements);
        }

        /// <summary>
        /// Equality against AvailableMolecules finds the slot. For example, the third available
        /// molecule initialises _fixedInputLayout[2]. An element that is not in the list throws.
        /// </summary>
        protected override MoleculeInput GetAndInitUiItem(MajorElement item)
        {
            for (var index = 0; index < CuttingsXrfLog.AvailableMolecules.Length; index++)
            {
                var i = CuttingsXrfLog.AvailableMolecules[index];
                if (i == item)
                    return _fixedInputLayout[index].Init(item);
            }

            throw new ArgumentOutOfRangeException();
        }
        
        public void SetTheme(IUiStyle style)
        {
            LayoutUiItems.ForEach(i => i.SetTheme(style));
        }

        /// <summary>
        /// A null dictionary is ignored. Every key must be a MajorElement that has a tile in
        /// UiItems, or the cast or lookup throws.
        /// </summary>
        public void SetValueRatios(Dictionary<IPlotItem, float> values)
        {
            if (values == null) return;
            foreach (var item in values) 
                UiItems[(MajorElement)item.Key].AssignValueRatio(item.Value);
        }

        public void ShowRatios(bool ratiosOn)
        {
            foreach (var ui in LayoutUiItems)
                ui.SetValueRatiosActive(ratiosOn);
        }
    }
}
