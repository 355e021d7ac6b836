/*
 * Wraps a periodic table selection input in a popup panel and passes theme changes down to it.
 * InitPopup must run before the table is used, because it starts the table's own one-time setup
 * and then sizes the panel around it with a fixed margin.
 */
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Elements;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.PeriodicTableUtils
{
    public class PeriodicTablePopup : PopupPanel
    {
        [Header("Periodic Table"), SerializeField]
        private PeriodicTableSelectionInput _periodicTableSelection;

        private Vector2 _padding = Vector2.one * 10;

        public PeriodicTableSelectionInput PeriodicTableSelection => _periodicTableSelection;

        public void InitPopup(EventTrigger showTrigger)
        {
            RectTr.sizeDelta = PeriodicTableSelectionInput.MaximizedSize;
            _periodicTableSelection.Init();
            // The panel gets the table's maximized size plus the padding on both sides: 541 by 344
            // plus 10 twice gives 561 by 364. The table is then stretched to the panel and inset
            // by 10, so the table keeps exactly 541 by 344.
            RectTr.sizeDelta = PeriodicTableSelectionInput.MaximizedSize + _padding * 2;
            _periodicTableSelection.RectTr.Stretch();
            _periodicTableSelection.RectTr.SetOffset(_padding);
            _periodicTableSelection.SetColors(PeriodicTableSelectionInput.TableColorPalette.Element);
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            _periodicTableSelection.SetTheme(style);
        }
    }
}
