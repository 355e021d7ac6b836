/*
 * Combines a periodic table input and a molecule input into one single-choice picker and reports
 * the result as one plot item. A choice in either input clears the other, so at most one item is
 * selected across both. _pauseEventTrigger stops the change events raised by these clearings from
 * being taken as a new user choice. SetSelected loads a choice from code, and OnValueChanged
 * reports each change the user makes.
 */
using System;
using System.Linq;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Elements;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Widgets;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.PeriodicTableUtils
{
    public class XrfPopup : PopupPanel
    {
        [SerializeField] private PeriodicTableSelectionInput _periodicTableSelectionInput;
        [SerializeField] private MoleculesSelectionInput _moleculesInput;

        /// <summary>
        /// Called with the new item, or null when the selection is cleared in either input.
        /// </summary>
        public Action<IPlotItem> OnValueChanged;

        /// <summary>
        /// While true, selection events from either input are ignored, so clearing one input cannot
        /// overwrite Selection or start the opposite clear.
        /// </summary>
        private bool _pauseEventTrigger;

        public IPlotItem Selection { get; private set; }

        public override void Init()
        {
            _periodicTableSelectionInput.SetSelectionType(SelectionType.Single);
            _moleculesInput.SetSelectionType(SelectionType.Single);

            // The table's Init resets its selection handlers, so this popup subscribes only after
            // Init. A later handler reset, such as the table's Clear, removes this subscription.
            _periodicTableSelectionInput.Init();
            _periodicTableSelectionInput.SetInactiveFromXrf();

            _moleculesInput.SetLayout(CuttingsXrfLog.AvailableMolecules);

            _periodicTableSelectionInput.OnSelectionChanged += OnSelectionChanged;
            // Both inputs share one handler, and item type tells which input made the choice.
            _moleculesInput.OnSelectionChanged += OnSelectionChanged;
        }

        protected override void SetThemeInherited(Theme.IUiStyle style)
        {
            _periodicTableSelectionInput.SetTheme(style);
            _moleculesInput.SetTheme(style);
        }

        public void SetSelected(IPlotItem item)
        {
            // Silences the events that clearing both inputs would send, so Selection and
            // OnValueChanged are not changed by the clear.
            _pauseEventTrigger = true;
            _moleculesInput.ClearSelection();
            _periodicTableSelectionInput.ClearSelection();

            // Only the clearing is silenced; the flag is already false when the new item is set. A
            // null item leaves both inputs cleared and Selection empty.
            _pauseEventTrigger = false;
            if (item == null)
            {
                Selection = null;
                return;
            }

            switch (item.ItemType)
            {
                case PlotItemType.TraceElement:
                    _periodicTableSelectionInput.SetSelected(new[] { item as TraceElement }, false);
                    break;
                case PlotItemType.MajorElement:
                    _moleculesInput.SetSelected(new[] { item as MajorElement }, false);
                    break;
                default:
                    // Only trace elements and major elements can be selected; any other item type
                    // throws.
                    throw new NotSupportedException(item.ItemType.ToString());
            }
        }

        private void OnSelectionChanged(System.Collections.Generic.IEnumerable<IPlotItem> selection)
        {
            // Both inputs are in single mode, so the first item is the whole choice, and null when
            // nothing is selected.
            OnSelectionChanged(selection.FirstOrDefault());
        }

        private void OnSelectionChanged(IPlotItem item)
        {
            if (_pauseEventTrigger)
                return;

            // Selection also becomes null when the user clears the current choice.
            Selection = item;

            if (item != null)
            {
                // Example: picking a trace element sets Selection, clears the molecule input
                // silently, and then raises OnValueChanged with that element.
                _pauseEventTrigger = true;
                switch (item.ItemType)
                {
                    case PlotItemType.TraceElement:
                        _moleculesInput.ClearSelection();
                        break;
                    case PlotItemType.MajorElement:
                        _periodicTableSelectionInput.ClearSelection();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                _pauseEventTrigger = false;
            }

            OnValueChanged?.Invoke(item);
        }
    }
}
