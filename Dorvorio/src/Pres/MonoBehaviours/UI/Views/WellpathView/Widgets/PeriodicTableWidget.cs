/*
 * A dockable widget hosting the periodic-table picker for trace elements, with a toggle that
 * switches between minimized and maximized sizes. InitWidget sets up the picker, starts it
 * minimized, attaches the size toggle and applies the theme. AssignTarget connects the picker to
 * an ISelectionTarget using the target's own selection type, seeds the picker with the target's
 * trace elements and sends later changes back to the target.
 */
using System.Linq;
using DG.Tweening;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.PeriodicTableUtils;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using UnityEngine;
using UnityEngine.UI;
using Color = UnityEngine.Color;
using Graphic = UnityEngine.UI.Graphic;
using Image = UnityEngine.UI.Image;
using Selectable = UnityEngine.UI.Selectable;
using Toggle = UnityEngine.UI.Toggle;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Widgets
{
    public class PeriodicTableWidget : UiWidget, ISelectionWidget
    {
        [SerializeField] private Toggle _sizeToggle;
        [SerializeField] private Graphic _bg;
        [SerializeField] private PeriodicTableSelectionInput _selectionSelectionInput;

        public PeriodicTableSelectionInput SelectionSelectionInput => _selectionSelectionInput;
        public PlotItemType ItemType => PlotItemType.TraceElement;
        public UiWidget Widget => this;


        protected override UiWidget InitWidget()
        {
            SelectionSelectionInput.Init();
            _selectionSelectionInput.RectTr.Stretch().SetOffset(10);
            // The widget starts minimized before the toggle listener is attached. This call does
            // not set the toggle's own state.
            SetEnlarged(false);

            _sizeToggle.onValueChanged.AddListener(SetEnlarged);

            SetThemeInherited(ApplicationSettings.Theme.UiStyle);
            return this;
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            _sizeToggle.StyleIconToggle(style);
            _bg.color = style.UiDark.Alpha(0.75f);
            SelectionSelectionInput.SetTheme(style);
        }


        /// <summary>
        /// The widget is resized to the picker's maximized or minimized size first, and only then
        /// is the picker told which mode it is in.
        /// </summary>
        public void SetEnlarged(bool large)
        {
            Resize(large
                    ? PeriodicTableSelectionInput.MaximizedSize
                    : PeriodicTableSelectionInput.MinimizedSize, Vector2.one,
                true);
            SelectionSelectionInput.OnSetEnlarged(large);
        }


        /// <summary>
        /// This follows the ratio widget's pattern, but keeps the target's selection type, passes
        /// data directly and refreshes the selection visuals after seeding. A null target leaves
        /// the picker empty and with no handler.
        /// </summary>
        public void AssignTarget(ISelectionTarget target)
        {
            SelectionSelectionInput.ClearEvents();
            SelectionSelectionInput.ClearSelection();
            if (target != null)
            {
                SelectionSelectionInput.SetSelectionType(target.SelectionType);
                SelectionSelectionInput.SetSelected(
                    target.Selection?.Where(i => i.ItemType == ItemType).Cast<TraceElement>(),
                    false);
                SelectionSelectionInput.ClearEvents();
                SelectionSelectionInput.OnSelectionChanged += data => target.SetSelection(data);
                SelectionSelectionInput.RefreshSelectedVisuals();
            }
        }
    }
}
