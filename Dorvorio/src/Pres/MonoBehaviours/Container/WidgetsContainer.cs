/*
 * Creates and tracks the map widgets. Init instantiates every assigned prefab under the given
 * parent, names each instance after its type, initializes it with its default preferences and
 * keeps it in _widgets. All later access goes through GetWidget, which matches the exact runtime
 * type, so Init must run first; before that every lookup returns null and IsOpen is false. Layouts
 * are saved and restored as preferences keyed by type name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Models.ApplicationSettings.Layout;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.MonoBehaviours.UI.Widgets;
using Dorvorio.Pres.MonoBehaviours.UI.Widgets.ColorLegendWidget;
using Dorvorio.Pres.MonoBehaviours.UI.Widgets.HistorySlider;
using Dorvorio.Pres.MonoBehaviours.UI.Widgets.HoverInfoWidget;
using Dorvorio.Pres.MonoBehaviours.UI.Widgets.Minimap;
using Dorvorio.Pres.MonoBehaviours.UI.Widgets.PresentationController;
using Dorvorio.Pres.MonoBehaviours.UI.Widgets.ToggleViewButton;
using Dorvorio.Pres.MonoBehaviours.UI.Widgets.ToolsWidget;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Container
{
    /// <summary>
    /// The map widget prefabs. Init puts one instance of each on the main canvas; the widgets are
    /// then found by type.
    /// </summary>
    public class WidgetsContainer : MonoBehaviour
    {
        public ToolsWidget ToolsWidgetPrefab;
        public ToggleViewWidget ToggleViewWidgetPrefab;
        public PresentationPlayerWidget PresentationPlayerWidgetPrefab;
        public HoverInfoWidget HoverInfoWidgetPrefab;
        public FilterInfoWidget FilterInfoWidgetPrefab;
        public SurfaceLegendWidget SurfaceLegendWidgetPrefab;
        public MinimapWidget MinimapWidgetPrefab;
        public ColorLegendWidget ColorLegendWidgetPrefab;
        public HistorySliderWidget HistorySliderWidgetPrefab;
        public LogoWidget LogoWidgetPrefab;
        public DebugWidget DebugWidgetPrefab;
        public NorthArrowWidget NorthArrowWidgetPrefab;
        public MapRulerWidget MapRulerWidgetPrefab;
        public MapboxAttributionsWidget MapboxAttributionsWidgetPrefab;

        private readonly List<UiWidget> _widgets = new List<UiWidget>();

        public MinimapWidget Minimap => GetWidget<MinimapWidget>();

        /// <summary>
        /// Built anew on each read; a widget field added to the class must also be listed here, or
        /// Init never creates it.
        /// </summary>
        private IEnumerable<UiWidget> Prefabs => new UiWidget[]
        {
            ToolsWidgetPrefab, ToggleViewWidgetPrefab, PresentationPlayerWidgetPrefab, HoverInfoWidgetPrefab,
            FilterInfoWidgetPrefab, SurfaceLegendWidgetPrefab, MinimapWidgetPrefab, ColorLegendWidgetPrefab,
            HistorySliderWidgetPrefab, LogoWidgetPrefab, DebugWidgetPrefab, NorthArrowWidgetPrefab,
            MapRulerWidgetPrefab, MapboxAttributionsWidgetPrefab
        };

        /// <summary>
        /// Creates the widgets under the parent, each starting from its default preferences.
        /// Prefabs left unassigned are skipped.
        /// </summary>
        public void Init(RectTransform parent)
        {
            // Unity's boolean test on an Object is false for null and destroyed objects, so
            // unassigned prefab fields are skipped.
            foreach (var prefab in Prefabs.Where(p => p))
            {
                var widget = Instantiate(prefab, parent);
                // The instance name equals the type name, which is also the key
                // GetCurrentWidgetLayout uses.
                widget.name = prefab.GetType().Name;
                widget.InitBase();
                widget.SetProperties(widget.GetDefaultPrefs());
                _widgets.Add(widget);
            }
        }

        public TWidget GetWidget<TWidget>() where TWidget : UiWidget =>
            _widgets.FirstOrDefault(w => w && w.GetType() == typeof(TWidget)) as TWidget;

        /// <summary>
        /// A widget that does not exist counts as closed.
        /// </summary>
        public bool IsOpen<TWidget>() where TWidget : UiWidget
        {
            var widget = GetWidget<TWidget>();
            return widget && widget.IsOpen;
        }

        public void SetOpen<TWidget>(bool open) where TWidget : UiWidget
        {
            var widget = GetWidget<TWidget>();
            if (widget) widget.SetOpen(open);
        }

        public WidgetLayout GetCurrentWidgetLayout() =>
            new WidgetLayout(_widgets.Where(w => w).ToDictionary(w => w.GetType().Name, w => w.GetCurrentPrefs()));

        /// <summary>
        /// Widgets the layout does not mention keep their state.
        /// </summary>
        public IEnumerator SetWidgetLayout(WidgetLayout layout)
        {
            // A null layout, or one without a widget dictionary, leaves every widget unchanged.
            if (layout?.Widgets == null) yield break;
            foreach (var widget in _widgets.Where(w => w))
            {
                if (layout.Widgets.TryGetValue(widget.GetType().Name, out var prefs)) widget.SetProperties(prefs);
            }
            // A caller running this as a coroutine resumes one frame after the preferences are
            // applied.
            yield return null;
        }
    }
}
