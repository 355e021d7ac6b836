/*
 * Holds the UI state for one data source and keeps one LayerUiModel per sublayer in step with that
 * source. The constructor subscribes to the source's updates and syncs at once, and Dispose
 * removes that subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Utils.Collections;
namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataSources
{
    public class DataSourceUiModel : IDisposable
    {
        public readonly IEditableDataSource DataSource;
        /// <summary>
        /// The row height read by DataSourcesUiLayout, starting at 28; the layout attaches its
        /// change callback here.
        /// </summary>
        public FloatWatchable UiHeight = new FloatWatchable(28);
        public readonly List<LayerUiModel> LayerModels = new List<LayerUiModel>();

        public bool IsExpanded;
        public bool IsSubLayersExpanded;
        public bool IsVisibleByFilters;
        public bool ShowEmptyLayers;
        public bool IsFavorite;
        public bool PermissionsDirty = true;

        public DataSourceUiModel(IEditableDataSource dataSource)
        {
            DataSource = dataSource;
            dataSource.OnUpdated += SyncLayers;
            SyncLayers(dataSource);
        }

        private void SyncLayers(IEditableDataSource dataSource)
        {
            dataSource.SubLayers.SyncCollection(LayerModels.Select(m => m.Layer),
                add: layer => LayerModels.Add(new LayerUiModel(layer)),
                remove: layer => LayerModels.Remove(LayerModels.FirstOrDefault(m => m.Layer == layer)));
        }

        public void Dispose()
        {
            DataSource.OnUpdated -= SyncLayers;
        }
    }

    public class LayerUiModel
    {
        public readonly IEditableSublayer Layer;
        public bool IsToggleOn;
        public LayerUiModel(IEditableSublayer layer)
        {
            Layer = layer;
            // A layer starts included only when it holds objects.
            IsToggleOn = layer.NumberOfObjects > 0;
        }
    }
}
