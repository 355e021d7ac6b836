/*
 * A dockable widget that fills its ratio picker with the predefined ratios and connects it to an
 * ISelectionTarget. Ratio names go through GetDisplayName, which uses the target's name override
 * once a target is assigned and the item's own Name otherwise. AssignTarget seeds the picker from
 * the target's ratio items and then writes later picks back to the target.
 */
using System;
using System.Linq;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Elements;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;
using ListSelectionInput = Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Widgets
{
    public class ElementRatioWidget : UiWidget, ISelectionWidget
    {
        [SerializeField] private Image _bg;
        [SerializeField] private ElementRatioSelectionInput _selectionInput;
        [SerializeField] private TMPro.TMP_Text[] _text;

        public ElementRatioSelectionInput SelectionInput =>
            _selectionInput;
        public PlotItemType ItemType => PlotItemType.RatioElement;
        public UiWidget Widget => this;


        protected override UiWidget InitWidget()
        {
            // GetDisplayName is passed as a method, so the picker sees whichever _getDisplayName
            // AssignTarget sets later. During this call no target is set yet, so the first preview
            // uses item.Name.
            _selectionInput.SetLayout(ElementRatios.PreDefinedRatios, GetDisplayName);
            SetThemeInherited(ApplicationSettings.Theme.UiStyle);
            return this;
        }
        
        protected override void SetThemeInherited(IUiStyle style)
        {
            _bg.color = style.WidgetBackgroundColor;
            SelectionInput.SetTheme(style);
            _text.StyleTextKeepSize();
        }

        public void AssignTarget(ISelectionTarget target)
        {
            // Events are cleared before clearing the selection and seeding it, and the handler is
            // added only afterwards. As a result, the seeded selection is not written back to the
            // target.
            SelectionInput.ClearEvents();
            SelectionInput.ClearSelection();
            if (target != null)
            {
                // This is always single selection, whatever the target's own selection type.
                SelectionInput.SetSelectionType(ListSelectionInput.SelectionType.Single);
                // Only RatioElement items from the target's selection are kept. A null Selection
                // passes null through.
                SelectionInput.SetSelected(target.Selection?.Where(i => i.ItemType == ItemType).Cast<ElementRatio>(),
                    false);
                SelectionInput.ClearEvents();
                // The array is passed as-is when data already is an IPlotItem[]; otherwise it is
                // copied into a new array.
                SelectionInput.OnSelectionChanged += data => target.SetSelection(data as IPlotItem[] ?? data.ToArray());
                _getDisplayName = i => target.Data.OverrideName(target.Source, i);
            }
            else
            {
                // With no target, names fall back to each item's own Name.
                _getDisplayName = null;
            }
        }

        private Func<IPlotItem, string> _getDisplayName;
        private string GetDisplayName(IPlotItem item) => _getDisplayName == null ? item.Name : _getDisplayName(item);
    }
}
