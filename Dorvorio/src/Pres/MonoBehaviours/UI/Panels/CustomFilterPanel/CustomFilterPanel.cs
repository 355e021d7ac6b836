/*
 * Shows a scrollable list of toggle rows, one per filter, for every data type content that has map
 * objects and at least one filter. The list is kept in step with ContentManager by re-syncing
 * whenever loaded data types or map-object state change and each time the panel opens. Each
 * registered content is subscribed to for filter additions and removals, which create or destroy a
 * CustomFilterPrefab row tracked in _currentAddedFilters. InitPanel must run before anything else,
 * because it instantiates _content, which every other method uses.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.CustomFilterPanel
{
    using System.Collections.Generic;
    using System.Linq;
    using Core;
    using Core.Filters;
    using Core.Managers.AppManagers;
    using Dorvorio.Models.Permissions;
    using MonoBehaviours.UI.Dockables;
    using MonoBehaviours.UI.Popups.Filters;
    using Pres.Content;
    using Pres.MonoBehaviours.UI.Popups;
    using Shared.Models.Internal.DataManagement;
    using Startup;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using Utils;
    using Utils.Collections;

    public class CustomFilterPanel : UiPanel
    {
        protected override string InitialPanelName => "Advanced filters";
        public override UiManager.UiSectionRef SectionRef => UiManager.UiSectionRef.CustomFilter;
        public override bool DestroyOnClose => false;
        protected override RectTransform ClosingTarget => UiBlock.MainCanvas.MainTaskbar.MenuBar.GetMenuButton("Windows");
        /// <summary>
        /// Reads the same Filters slot that SaveMainPanelOpenSetting writes, so the saved layout
        /// round-trips through one user preference.
        /// </summary>
        public override IndividualLayoutSetting SavedIndividualOpenSetting => ApplicationSettings.UserPreferences.MainPanelsIndividualLayoutSettings.Filters;

        /// <summary>
        /// Maps each filter model to the row built for it so RemoveCustomFilter can find the row to
        /// destroy; TryAdd means a second add of the same model keeps the first mapping.
        /// </summary>
        private readonly Dictionary<IFilterModel, CustomFilterPrefab> _currentAddedFilters = new Dictionary<IFilterModel, CustomFilterPrefab>();

        /// <summary>
        /// Contents currently subscribed to; each one was hooked up by the add callback in
        /// SyncDataTypeContentFilters and is unhooked by the remove callback.
        /// </summary>
        private readonly List<DataTypeContent> _registeredDataTypeContents = new List<DataTypeContent>();

        private RectTransform _panelOptionsContainer;
        private CustomFilterPanelContent _content;
        private bool _skippedUnloadedDatatype;

        protected override void SaveMainPanelOpenSetting() => ApplicationSettings.UserPreferences.MainPanelsIndividualLayoutSettings.Filters = GetIndividualLayoutSetting();

        /// <summary>
        /// Looked up through UiManager on every access rather than cached.
        /// </summary>
        private CustomFiltersOverviewPopup FilterOverviewPopup => UiManager
            .Instance.Canvases.MainCanvas.PopupsContainer.GetPopup<CustomFiltersOverviewPopup>();

        public override UiPanel InitPanel()
        {
            //Init main layout view
            _content = Instantiate(UiManager.Instance.UiContainer.Panels.CustomFilterPanelContentPrefab);
            InitUiPanel(_content.RectTr());
            // Re-syncs on every open, so contents that changed while the panel was closed are
            // picked up.
            OnOpen += TryRefreshPanel;

            Singleton<ContentManager>.Instance.OnLoadedDataTypesUpdated += SyncDataTypeContentFilters;
            Singleton<ContentManager>.Instance.OnAnyDataTypeContentHasMapObjectsChanged += SyncDataTypeContentFilters;

            OnSetTheme += SetTheme;
            SetTheme(ApplicationSettings.Theme.UiStyle);

            // Hovering or clicking the view button goes through the popup's trigger and
            // re-initialises the overview popup each time.
            FilterOverviewPopup.AddTrigger(_content.ViewFiltersButton.EnsureComponent<EventTrigger>(), OnOpenFilterOverviewPopup);

            // Builds rows for the contents already present when the panel is initialised.
            SyncDataTypeContentFilters();

            _content.ActivateAllFilterButton.onClick.AddListener(() =>
            {
                // With no registered contents there are no filters to change.
                if (_registeredDataTypeContents.Count == 0)
                {
                    return;
                }
                // The `as` cast gives null for any filter that is not a bool/bool model, and the
                // `?.` below skips those, so only toggle filters are switched on.
                List<FilterModel<bool, bool>> filters = _registeredDataTypeContents.SelectMany(content => content.Filters.AllNew).Select(filter => filter as FilterModel<bool, bool>).ToList();

                foreach (FilterModel<bool, bool> f in filters)
                {
                    f?.SetValue(true);
                }
            });
            _content.DeactivateAllFilterButton.onClick.AddListener(() =>
            {
                if (_registeredDataTypeContents.Count == 0)
                {
                    return;
                }
                // Same selection as the activate button; only bool/bool filters are affected.
                List<FilterModel<bool, bool>> filters = _registeredDataTypeContents.SelectMany(content => content.Filters.AllNew).Select(filter => filter as FilterModel<bool, bool>).ToList();

                foreach (FilterModel<bool, bool> f in filters)
                {
                    f?.SetValue(false);
                }
            });

            FilterOverviewPopup.Init();

            return this;
        }

        private void SetTheme(Theme.IUiStyle style) => _content.SetTheme(style);

        /// <summary>
        /// Filters ContentManager's contents down to those with map objects and filters, then hands
        /// them to SyncCollection with one callback that registers a content and one that
        /// unregisters it.
        /// </summary>
        private void SyncDataTypeContentFilters()
        {
            Singleton<ContentManager>.Instance.AllDataTypeContents.Where(item => item.HasMapObjects && item.Filters.HasFilters).SyncCollection(_registeredDataTypeContents,
                content =>
                {
                    // Later filter changes on this content arrive through these events; the loop
                    // below covers the filters it already has.
                    content.Filters.OnFilterAddedNew += AddCustomFilter;
                    content.Filters.OnFilterRemovedNew += RemoveCustomFilter;

                    foreach (IFilterModel channeledFilterModel in content.Filters.AllNew)
                    {
                        AddCustomFilter(channeledFilterModel);
                    }

                    // Added last, after its rows exist.
                    _registeredDataTypeContents.Add(content);
                },
                content =>
                {
                    // Unsubscribes first so no further rows are created for this content while its
                    // existing rows are being removed.
                    content.Filters.OnFilterAddedNew -= AddCustomFilter;
                    content.Filters.OnFilterRemovedNew -= RemoveCustomFilter;

                    foreach (IFilterModel channeledFilterModel in content.Filters.AllNew)
                    {
                        RemoveCustomFilter(channeledFilterModel);
                    }

                    // Removing the content here keeps _registeredDataTypeContents matching the set
                    // of contents that still have handlers attached.
                    _registeredDataTypeContents.Remove(content);
                });
        }

        void RemoveCustomFilter(IFilterModel filter)
        {
            // Destroys the row's GameObject and drops the mapping; a filter with no row is only
            // logged, not treated as fatal.
            if (_currentAddedFilters.TryGetValue(filter, out CustomFilterPrefab filterPrefab))
            {
                Destroy(filterPrefab.gameObject);
                _currentAddedFilters.Remove(filter);
                return;
            }

            Debug.LogError($"Custom filter {filter.Name} not found in filter collection controller!");
            return;
        }
        

        void AddCustomFilter(IFilterModel filter)
        {
            // Rows are parented under the scroll view's content, the same RectTransform exposed as
            // FilterLayout.
            CustomFilterPrefab lv = Instantiate(UiManager.Instance.UiContainer.Panels.CustomFilterPrefab, _content.ScrollRect.content);
            lv.Init(filter as FilterModel<bool, bool>);
            _currentAddedFilters.TryAdd(filter, lv);
        }
    

        void OnOpenFilterOverviewPopup() => FilterOverviewPopup.Init();

        void TryRefreshPanel() => SyncDataTypeContentFilters();


        private void RefreshDrawerLayout(IFilterModel filter)
        {
        }

        /// <summary>
        /// Pulls the scroll view's top edge down to make room for an indicator: when visible
        /// offsetMax becomes (0, -64), i.e. 64 units lower; when hidden it returns to (0, 0).
        /// </summary>
        void OverrideIndicatorVisibleChanged(bool isVisible) => _content.ScrollRect.RectTr().offsetMax =
            Vector2.down * (isVisible
                ? 64f
                : 0f);

        /// <summary>
        /// Returns whatever TryGetDataTypeContent writes to its out parameter, ignoring the success
        /// flag.
        /// </summary>
        DataTypeContent GetContent(DataType dataType)
        {
            Singleton<ContentManager>.Instance.TryGetDataTypeContent(dataType, out DataTypeContent content);
            return content;
        }
    }
}
