/*
 * Dockable panel that shows one collapsible drawer of quick filters for each loaded data type that
 * has map objects. InitPanel creates the content prefab, then keeps _filterDrawers in step with
 * the content manager by rerunning a sync on data-type and map-object events. Each drawer gets a
 * FilterCollectionController, a counter text and a reset button in its header, and its header
 * toggle is bound both ways to the collection's IsActive watchable. The panel menu options are
 * rebuilt from the drawers when data sources update, and theme changes are pushed to the content,
 * every drawer and every controller.
 */
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.Content;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.DataManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using UnityEngine;
using UnityEngine.UI;
using Dorvorio.Pres.Utils.Collections;
using UnityEngine.Events;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Core.Util;
using Dorvorio.Pres.Theme;
using Dorvorio.Startup;
using TMPro;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.FiltersPanel
{
    public class FilterPanel : UiPanel
    {
        public const string PanelName = "Quick filters";

        public static readonly Vector2 FilterPanelMinSize = new(160, 160);

        /// <summary>
        /// Groups a drawer's UI with its controller and collection; DataType reads through
        /// Collection, which AddDrawer sets on every entry it creates.
        /// </summary>
        internal struct FilterDrawer
        {
            public DrawerRect Drawer;
            public DataType DataType => Collection!.DataType;
            public FilterCollectionController Controller;
            public FilterCollection? Collection;
        }

        /// <summary>
        /// Replaced by RefreshPanelOptions during InitPanel.
        /// </summary>
        public override IMenuRow[] Options { get; protected set; } = { new LabeledAction("Reset all filters", () => { }) };

        /// <summary>
        /// Keyed by collection; its key set is what the sync compares against the content manager's
        /// current collections.
        /// </summary>
        private readonly Dictionary<FilterCollection, FilterDrawer> _filterDrawers = new();
        /// <summary>
        /// Reused buffer for building Options, cleared at the start of each refresh.
        /// </summary>
        private readonly List<IMenuRow> _optionsCache = new();

        public override UiManager.UiSectionRef SectionRef => UiManager.UiSectionRef.Filters;
        protected override string InitialPanelName => PanelName;

        private FilterPanelContent? _content;
        public override bool DestroyOnClose => false;
        protected override RectTransform? ClosingTarget => UiBlock.MainCanvas!.MainTaskbar!.MenuBar!.GetMenuButton("Windows");
        public override Vector2 MinimumSize => FilterPanelMinSize;
        protected override Vector2 PreferredSize => FilterPanelMinSize;
        public override IndividualLayoutSetting SavedIndividualOpenSetting => ApplicationSettings.UserPreferences.MainPanelsIndividualLayoutSettings.Filters;

        protected override void SaveMainPanelOpenSetting()
        {
            ApplicationSettings.UserPreferences.MainPanelsIndividualLayoutSettings.Filters = GetIndividualLayoutSetting();
        }

        public override UiPanel InitPanel()
        {
            // _content has to exist before any drawer is built, since DrawerConstructor parents
            // drawers under its QuickFiltersTransform.
            _content = Instantiate(UiManager.Instance.UiContainer.Panels.FilterPanelContentPrefab);

            InitUiPanel(_content.RectTr());

            var contMan = Singleton<ContentManager>.Instance;

            Action syncDrawers = () =>
            {
                // The target set is the Filters of every data type content with map objects;
                // SyncCollection is given the current drawer keys, with AddDrawer and RemoveDrawer
                // as the add and remove callbacks.
                contMan.AllDataTypeContents.Where(dt => dt.HasMapObjects).Select(d => d.Filters).SyncCollection(
                    _filterDrawers.Keys,
                    AddDrawer,
                    RemoveDrawer);
            };

            contMan.OnLoadedDataTypesUpdated += syncDrawers;

            contMan.OnAnyDataTypeContentHasMapObjectsChanged += syncDrawers;

            // The first sync builds drawers for content that is already loaded.
            syncDrawers();

            contMan.OnDataSourcesUpdated += RefreshPanelOptions;

            // Options are built after the first sync because they are derived from the drawers;
            // later they are rebuilt only on OnDataSourcesUpdated, not on each sync.
            RefreshPanelOptions();

            // Unsubscribes the three content-manager handlers when the panel is destroyed.
            OnDestroying += () =>
            {
                print("Destroying FilterPanel. should not happen, and will cause bugs");
                contMan.OnLoadedDataTypesUpdated -= syncDrawers;
                contMan.OnAnyDataTypeContentHasMapObjectsChanged -= syncDrawers;
                contMan.OnDataSourcesUpdated -= RefreshPanelOptions;
            };

            OnSetTheme += SetTheme;

            // Applies the current theme once now; later theme changes come through OnSetTheme.
            SetTheme(ApplicationSettings.Theme.UiStyle);

            return this;
        }

        private void SetTheme(IUiStyle style)
        {
            _content.SetTheme(style);

            foreach (var filterDrawer in _filterDrawers.Values)
            {
                filterDrawer.Drawer.SetTheme(style);
                filterDrawer.Controller.SetTheme(style);
            }
        }

        private void AddDrawer(FilterCollection filters)
        {
            // A collection flagged as never having filters gets no drawer and no entry in
            // _filterDrawers.
            if (filters.WillHaveFilters == false)
                return;

            DrawerRect drawerRect = DrawerConstructor(filters.Content);
            
            var drawerController = drawerRect.Content.gameObject.AddComponent<FilterCollectionController>();

            // The counter text fills the header from 69 px off the left edge to 39 px off the
            // right edge, vertically centred and 20 px tall.
            var counterText = UiSetupProvider.NewTextObjectTMP("CounterText", drawerRect.Header.RectTr);
            counterText.alignment = TextAlignmentOptions.MidlineRight;
            counterText.fontSize = 8f;
            var counterTr = counterText.rectTransform;

            counterTr.pivot = new Vector2(.5f, .5f);
            counterTr.anchorMin = new Vector2(0f, 0.5f);
            counterTr.anchorMax = new Vector2(1f, .5f);
            counterTr.offsetMax = new Vector2(-39f, 0f);
            counterTr.offsetMin = new Vector2(69f, 0f);
            counterTr.sizeDelta = new Vector2(counterTr.sizeDelta.x, 20f);

            var logoSprite = ApplicationSettings.Theme.UiStyle.UiIcons.Reset;
            // The reset button uses the theme's reset icon current at creation time, sits 32 px
            // left of the header's right edge and is 12 px wide.
            var resetButton = UiSetupProvider.NewButtonObject("ResetButton", drawerRect.Header.RectTr, logoSprite);
            resetButton.SetSelectableColors(SelectableStyle.Icon);
            var btnRectTr = resetButton.RectTr();
            btnRectTr.pivot = new Vector2(0.5f, 0.5f);
            btnRectTr.ApplyAnchoredAlignment(Alignment.Right);
            btnRectTr.anchoredPosition = Vector2.left * 32f;
            btnRectTr.sizeDelta = new Vector2(12f, 0);

            // A click opens the main canvas delete warning next to the button, with filters.Reset
            // as the action it confirms under the label Reset.
            resetButton.onClick.AddListener(() =>
            {
                UiManager.Instance.Canvases.MainCanvas.DeleteWarning.SetWarning(
                    btnRectTr,
                    filters.Reset,
                    "Reset");
            });

            // The controller receives the collection together with the header counter and reset
            // button built above.
            drawerController.Init(filters, counterText, resetButton);
            drawerController.transform.localScale = Vector3.one;
            var drawer = new FilterDrawer()
            {
                Collection = filters,
                Controller = drawerController,
                Drawer = drawerRect
            };
            // Dictionary.Add throws ArgumentException if this collection already has a drawer.
            _filterDrawers.Add(filters, drawer);
            // Pulls the header label in 50 px from the right, the side where the counter and reset
            // button sit.
            drawer.Drawer.Header.Label.rectTransform.offsetMax = Vector2.left * 50;

            // When the collection loses all its filters, its drawer is destroyed and its entry
            // removed.
            filters.OnAllFiltersRemovedLegacy += () =>
            {
                Destroy(drawerRect.gameObject);
                _filterDrawers.Remove(filters);
            };
        }

        private void RemoveDrawer(FilterCollection filter)
        {
            // The indexer throws KeyNotFoundException for a collection that has no drawer.
            Destroy(_filterDrawers[filter].Drawer.gameObject);
            _filterDrawers.Remove(filter);
        }

        private void RefreshPanelOptions()
        {
            _optionsCache.Clear();

            // One show/hide toggle per drawer: hiding resets the collection's filters and then
            // deactivates the drawer, and the toggle's state is read from the drawer's activeSelf.
            foreach (FilterDrawer drawer in _filterDrawers.Values)
            {
                _optionsCache.Add(
                    new LabeledToggleAction(drawer.DataType.Name() + " filters",
                    (show) =>
                    {
                        if (!show)
                        {
                            drawer.Collection.Reset();
                        }
                        drawer.Drawer.gameObject.SetActive(show);
                    }, () => drawer.Drawer.gameObject.activeSelf)
                );
            }

            // The reset-all row always comes last and calls FilterManager.ResetAllLegacyFilters.
            _optionsCache.Add(new LabeledAction("Reset all filters",
                FilterManager.Instance.ResetAllLegacyFilters));

            Options = _optionsCache.ToArray();
        }

        private DrawerRect DrawerConstructor(DataTypeContent content)
        {
            DataType dataType = content.DataType;

            // Vertical layout with 5 px padding on every side and 8 px spacing; its height fits
            // the preferred size while its width is left unconstrained.
            RectTransform layout = UiSetupProvider.NewVerticalLayout(
                "Layout", 
                null, 
                null, 
                new LayoutSettings(new(5, 5, 5, 5), 8f));
            
            layout.SetContentSizeFitter(ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);
            
            DrawerRect drawerRect = UiSetupProvider.CreateUiElement<DrawerRect>(dataType + " Drawer", _content.QuickFiltersTransform.RectTr());

            drawerRect.transform.SetParent(
                _content.QuickFiltersTransform
                );

            drawerRect.Padding = new(5, 5, 5, 5);

            drawerRect.Init(dataType.ToString(), layout, dataType.Sprite());

            var filterCol = content.Filters;

            // The header toggle writes to the collection's active state and starts from
            // filterCol.IsActive.
            drawerRect.SetToggle(
                (isOn) => { filterCol.SetActive(isOn); },
                filterCol.IsActive);

            // Reverse binding from IsActive to the header toggle, removed when the drawer is
            // destroyed so the watchable stops calling into a destroyed header.
            filterCol.IsActive.OnChanged += drawerRect.Header.SetToggleValue;

            drawerRect.OnDestroying += () =>
            {
                filterCol.IsActive.OnChanged -= drawerRect.Header.SetToggleValue;
            };
            
            return drawerRect;
        }
    }
}
