/*
 * Builds a selectable list of layers grouped under their data sources, from what the data manager
 * holds. Init stores the settings, subscribes once to the data manager's update and upload events
 * and calls Refresh. Refresh tears down all rows and drawers and rebuilds them: filtered, ordered
 * sources each get a row, their sub-layers of allowed types become items, and each item gets a row
 * inside its source's row. Optional drawers create a data source or sub-layer through the data
 * manager; a newly created sub-layer is then selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput;
using Dorvorio.Pres.Theme;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Startup;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components.Layers
{
    /// <summary>
    /// The data sources of the data manager as rows, each holding its sub-layers as selectable rows,
    /// with optional drawers to create data sources and layers. Starred sources come first, then by
    /// name.
    /// </summary>
    public class LayersLayout : AbstractListSelectionInput<SubLayerItem, LayerInputButton>
    {
        [SerializeField] private RectTransform _content;
        [SerializeField] private LayerInputButton _layerButtonPrefab;
        [SerializeField] private NewLayerDrawer _newLayerDrawerPrefab;

        /// <summary>
        /// What the layout shows and which layers it offers.
        /// </summary>
        public class Settings
        {
            public bool ShowFavourite = true;
            public bool ShowOptions = true;
            public bool ShowCreateDrawers;
            public bool ShowLoading = true;
            /// <summary>
            /// Only sub-layers of these types become items; all types by default.
            /// </summary>
            public DataType[] AvailableDataTypes = DataTypeExtensions.All;
            public bool RestrictDataTypeSelection;
            public DataType RestrictedDataType;
            /// <summary>
            /// Sources it returns false for are left out; null lists every source.
            /// </summary>
            public Func<IEditableDataSource, bool> DataSourceFilter;

            /// <summary>
            /// Permissions that are still unknown (null) count as not writable.
            /// </summary>
            public static bool FilterOnlyWrite(IEditableDataSource dataSource) =>
                dataSource.PermissionLoader.Permissions?.CanWrite == true;
        }

        private Settings _settings;
        /// <summary>
        /// Never null: SetFileName turns null into empty.
        /// </summary>
        private string _fileName = string.Empty;
        /// <summary>
        /// Makes Init subscribe only once when called again with new settings.
        /// </summary>
        private bool _isSubscribed;
        /// <summary>
        /// One row per listed source; item rows for its sub-layers are placed in that row's
        /// SubContainer.
        /// </summary>
        private readonly Dictionary<IEditableDataSource, LayerInputButton> _sourceRows = new Dictionary<IEditableDataSource, LayerInputButton>();
        private readonly List<NewLayerDrawer> _drawers = new List<NewLayerDrawer>();

        /// <summary>
        /// First selected item, null when nothing is selected.
        /// </summary>
        public SubLayerItem SelectedSubLayer => Selection?.FirstOrDefault();

        /// <summary>
        /// True while the options popup user, a static on LayerInputButton, is one of this layout's
        /// rows.
        /// </summary>
        public bool HasOpenPopups => LayerInputButton.OptionsUser != null && _sourceRows.Values.Concat(LayoutUiItems)
            .Contains(LayerInputButton.OptionsUser);

        public void Init(Settings settings)
        {
            _settings = settings;
            // Set up before any row is made.
            LayerInputButton.InitSharedComponents();

            if (!_isSubscribed)
            {
                _isSubscribed = true;
                Singleton<DataManager>.Instance.OnDataSourcesUpdated += OnDataSourcesUpdated;
                Singleton<DataManager>.Instance.DataSourceUploaded += OnDataSourceUploaded;
            }

            Refresh();
        }

        /// <summary>
        /// The file name given to the data set of layers created here.
        /// </summary>
        public void SetFileName(string fileName)
        {
            _fileName = fileName ?? string.Empty;
        }

        /// <summary>
        /// Any change to the sources rebuilds the whole list.
        /// </summary>
        private void OnDataSourcesUpdated(IEnumerable<DataSource> _) => Refresh();

        /// <summary>
        /// A source not listed (a new one, which the filter drops while its permissions are unknown)
        /// is listed anew once the permissions its upload reloads have come.
        /// </summary>
        private void OnDataSourceUploaded(IEditableDataSource dataSource)
        {
            if (!_sourceRows.ContainsKey(dataSource))
                dataSource.PermissionLoader.GetPermissions(_ => Refresh());
        }

        private void OnDestroy()
        {
            // Only unsubscribes if Init subscribed.
            if (_isSubscribed) Singleton<DataManager>.Instance.OnDataSourcesUpdated -= OnDataSourcesUpdated;
            if (_isSubscribed) Singleton<DataManager>.Instance.DataSourceUploaded -= OnDataSourceUploaded;
        }

        private void Refresh()
        {
            // Before Init there are no settings, so events arriving early do nothing.
            if (_settings == null) return;

            // Everything is rebuilt from scratch, so no row outlives its source.
            ClearRows();

            // Starred ids come from user preferences; with none stored, no source counts as
            // starred.
            var favourites = ApplicationSettings.UserPreferences?.DataSourceModalStarredItems;
            // Starred first (true sorts before false when descending), then by name ignoring case:
            // starred 'b', plain 'A' and starred 'a' list as 'a', 'b', 'A'.
            var sources = Singleton<DataManager>.Instance.DataSources
                .Where(s => _settings.DataSourceFilter == null || _settings.DataSourceFilter(s))
                .OrderByDescending(s => favourites != null && favourites.Contains(s.ContentId))
                .ThenBy(s => s.Name, StringComparer.OrdinalIgnoreCase)
                .ToArray();

            if (_settings.ShowCreateDrawers)
            {
                // Created before the source rows, so it is the first entry of _drawers.
                var drawer = Instantiate(_newLayerDrawerPrefab, _content).InitDataSource(_settings);
                drawer.OnCreateDataSource = CreateDataSource;
                _drawers.Add(drawer);
            }

            var items = new List<SubLayerItem>();
            foreach (var source in sources)
            {
                // Rows are made before items so GetAndInitUiItem finds each source's row in
                // _sourceRows.
                var row = Instantiate(_layerButtonPrefab, _content).InitDataSource(source, _settings);
                _sourceRows.Add(source, row);
                items.AddRange(source.SubLayers
                    .Where(l => _settings.AvailableDataTypes.Contains(l.DataTypeInfo.Type))
                    .Select(l => new SubLayerItem(l, source)));

                if (_settings.ShowCreateDrawers)
                {
                    // Each source gets its own sub-layer drawer inside its row.
                    var drawer = Instantiate(_newLayerDrawerPrefab, row.SubContainer).InitSubLayer(_settings, source);
                    drawer.OnCreateSubLayer = CreateSubLayer;
                    _drawers.Add(drawer);
                }
            }

            // The base makes the item rows through GetAndInitUiItem.
            InitLayoutKeepSelection(items.ToArray());

            // Sub-layer drawers were made before their source's item rows, so they are moved to
            // the end of their container to sit below the layers; the data-source drawer, first in
            // the list, is skipped.
            foreach (var drawer in _drawers.Skip(_settings.ShowCreateDrawers ? 1 : 0))
            {
                drawer.transform.SetAsLastSibling();
            }
        }

        protected override LayerInputButton GetAndInitUiItem(SubLayerItem item)
        {
            // Needs Refresh to have made the item's source row first; otherwise the lookup throws.
            return Instantiate(_layerButtonPrefab, _sourceRows[item.DataSource].SubContainer)
                .InitLayer(item.DataSource, item.Layer, _settings);
        }

        private void ClearRows()
        {
            // Rows are cleared before being destroyed; Destroy takes effect at frame end, so the
            // lists are emptied explicitly afterwards.
            foreach (var row in _sourceRows.Values.Concat(LayoutUiItems))
            {
                row.Clear();
                Destroy(row.gameObject);
            }

            foreach (var drawer in _drawers)
            {
                Destroy(drawer.gameObject);
            }

            _sourceRows.Clear();
            _drawers.Clear();
            ClearRegisteredItemsAndSelection();
        }

        private void CreateDataSource(NewDataSourceModel model)
        {
            // New sources start without sub-layers, and a null description becomes empty; the list
            // updates through the data manager's events, not here.
            Singleton<DataManager>.Instance.CreateAndUploadNewDataSource(model.Id, model.Name.Value,
                model.Description.Value ?? string.Empty, new List<Models.DataSourceLayer.SubLayerDto>());
        }

        private void CreateSubLayer(NewSubLayerModel model)
        {
            // The new sub-layer is a map-object layer of the chosen type, tied to the file name
            // from SetFileName, with an empty id list.
            var layer = Singleton<DataManager>.Instance.CreateSubLayerForDataSource(model.DataSource, model.Id,
                model.Name.Value, model.Description.Value ?? string.Empty, model.DataType.Value, DataKind.MapObject,
                _fileName, new List<Guid>());
            // Rebuilt so the new layer has a row, then selected and reported as if the user picked
            // it.
            Refresh();
            SetSelected(new SubLayerItem(layer, model.DataSource));
            OnSelectionChanged?.Invoke(Selection);
        }

        public void SetTheme(IUiStyle style)
        {
            // Styles both source rows and layer rows, then the drawers.
            foreach (var row in _sourceRows.Values.Concat(LayoutUiItems))
            {
                row.SetTheme(style);
            }

            foreach (var drawer in _drawers)
            {
                drawer.SetTheme(style);
            }
        }
    }
}
