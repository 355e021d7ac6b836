/*
 * Keeps a drawer for each data type present in the current selection. InitPanel builds a vertical
 * layout as the panel content, subscribes Refresh to selection changes and runs it once. Refresh
 * groups the selection by data type, destroys drawers for types no longer selected, creates
 * drawers for new types, and re-initialises and restyles every remaining drawer. The subscription
 * is removed when the panel is destroyed.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Startup;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.Inspector
{
    /// <summary>
    /// Dockable panel of the current selection: one drawer per data type selected, holding the
    /// actions on those objects. It follows the selection as it changes.
    /// </summary>
    public class InspectorPanel : UiPanel
    {
        /// <summary>
        /// There is one drawer per data type. A drawer is kept across refreshes while its type
        /// stays selected, so its open state carries over.
        /// </summary>
        private readonly Dictionary<DataType, DataTypeOptionsDrawer> _drawers = new Dictionary<DataType, DataTypeOptionsDrawer>();
        private RectTransform _content;

        protected override string InitialPanelName => "Inspector";
        public override UiManager.UiSectionRef SectionRef => UiManager.UiSectionRef.Section;
        public override bool DestroyOnClose => false;
        protected override RectTransform ClosingTarget => UiBlock.MainCanvas.MainTaskbar.MenuBar.GetMenuButton(Taskbars.MenuBar.Windows);
        /// <summary>
        /// The panel's layout is read from and saved to the Inspector entry of the user
        /// preferences.
        /// </summary>
        public override IndividualLayoutSetting SavedIndividualOpenSetting => ApplicationSettings.UserPreferences.MainPanelsIndividualLayoutSettings.Inspector;

        protected override void SaveMainPanelOpenSetting() =>
            ApplicationSettings.UserPreferences.MainPanelsIndividualLayoutSettings.Inspector = GetIndividualLayoutSetting();

        public override UiPanel InitPanel()
        {
            _content = new GameObject("Selection", typeof(RectTransform), typeof(VerticalLayoutGroup)).GetComponent<RectTransform>();
            InitUiPanel(_content);

            SelectionManager.Instance.OnSelectionChanged += Refresh;
            // The handler is removed on destroy so the manager does not call Refresh on a
            // destroyed panel.
            OnDestroying += () => SelectionManager.Instance.OnSelectionChanged -= Refresh;
            OnSetTheme += SetTheme;
            Refresh();
            return this;
        }

        private void Refresh()
        {
            var sorted = SelectionManager.Instance.SelectedMapObjects.GetDataTypeSorted();
            // The keys are copied with ToArray because the loop removes entries from _drawers.
            // Removing while enumerating the live key collection would throw.
            foreach (var dataType in _drawers.Keys.Except(sorted.Keys).ToArray())
            {
                Destroy(_drawers[dataType].gameObject);
                _drawers.Remove(dataType);
            }

            foreach (var pair in sorted)
            {
                if (!_drawers.TryGetValue(pair.Key, out var drawer))
                {
                    // Drawers are created from the shared prefab under _content and activated
                    // explicitly.
                    drawer = Instantiate(UiManager.Instance.UiContainer.Panels.DataTypeOptionsDrawerPrefab, _content);
                    drawer.gameObject.SetActive(true);
                    _drawers.Add(pair.Key, drawer);
                }
                // Existing drawers are re-initialised too, because the objects of a type can
                // change while the type stays selected. The current theme is applied each time.
                drawer.Init(pair.Key, pair.Value.Cast<MapObject>());
                drawer.SetTheme(ApplicationSettings.Theme.UiStyle);
            }

            // When exactly one type is selected, its drawer is opened. With several types, each
            // drawer keeps its own open state.
            if (_drawers.Count == 1) _drawers.Values.First().OpenDrawer();
        }

        private void SetTheme(IUiStyle style)
        {
            foreach (var drawer in _drawers.Values)
                drawer.SetTheme(style);
        }
    }
}
