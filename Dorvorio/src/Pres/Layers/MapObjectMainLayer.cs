/*
 * Mirrors the sub layers of a content's data source as MapObjectSubLayer children. When a data
 * source exists, its OnUpdated copies the source name into the settings. Its OnLoadedDataUpdated
 * reconciles the children against _registeredDataLayers, adding or deleting one child per data sub
 * layer, and both handlers also run once during construction. HasDrawData is true while any child
 * has draw data, and it is recomputed when a child's flag changes or a child is removed.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.DataLayer;
using Dorvorio.IO.DataSources;
using Dorvorio.Pres.Content;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.Utils.Collections;
using DataSubLayer = Dorvorio.Core.DataLayer.SubLayer;

namespace Dorvorio.Pres.Layers
{
    public class MapObjectMainLayer : MainLayer
    {
        /// <summary>
        /// Polygon mode depends only on an exact match of the content name.
        /// </summary>
        public bool IsPolygonLayer => Name == "Custom polygons";
        /// <summary>
        /// Builds a new array on each read, and a child that is not a MapObjectSubLayer makes the
        /// cast throw.
        /// </summary>
        public MapObjectSubLayer[] ChildMapObjectLayers => ChildLayers.Cast<MapObjectSubLayer>().ToArray();
        public IEnumerable<MapObject> AllMapObjects => ChildMapObjectLayers.SelectMany(layer => layer?.MapObjects);
        public override LayerType Type => LayerType.MapObject;

        protected void RefreshHasMapObjects() => HasDrawData.Value = ChildMapObjectLayers.FirstOrDefault(l => l.HasDrawData) != null;

        /// <summary>
        /// Holds the data sub layers that already have a child; it is the registered side of the
        /// reconcile and the guard in RemoveSubLayer.
        /// </summary>
        private readonly List<DataSubLayer> _registeredDataLayers = new();

        public MapObjectMainLayer(EditableMainLayerSettings settings, IContent content)
            : base(content.ContentId, content.ContentName, settings, content)
        {
            var dataSource = content.GetDataSource();
            if (dataSource != null)
            {
                dataSource.OnUpdated += SyncByDataSource;
                dataSource.OnLoadedDataUpdated += SyncLayers;
                SyncByDataSource(dataSource);
                SyncLayers(dataSource);
            }
            
            // Evaluated after the sync because the base constructor leaves IsOverrideInactive at
            // its initial true.
            RefreshIsOverrideInactive();
        }

        private void SyncByDataSource(IEditableDataSource dataSource)
        {
            Settings.LayerName = dataSource.Name;
        }

        private void SyncLayers(IEditableDataSource dataSource)
        {
            IEnumerable<DataSubLayer> GetCurrentLayers() => dataSource.SubLayers.Cast<DataSubLayer>();

            GetCurrentLayers().SyncCollection(_registeredDataLayers,
                                              AddSubLayer,
                                              RemoveSubLayer,
                                              null);
        }

        public MapObject FindByName(string name) => AllMapObjects.FirstOrDefault(x => x.Name.Value.Equals(name));
        public MapObject FindById(System.Guid id) => AllMapObjects.FirstOrDefault(x => x.ContentId.Equals(id));

        public void AddSubLayer(DataSubLayer subLayer)
        {
            var mapObjectLayer = new MapObjectSubLayer(subLayer, this);
            mapObjectLayer.HasDrawData.OnValueChanged += RefreshHasMapObjects;
            RegisterAddedLayer(mapObjectLayer);

            _registeredDataLayers.Add(subLayer);
        }

        public void RemoveSubLayer(DataSubLayer subLayer)
        {
            // Removing an unknown data sub layer does nothing, so a repeated removal deletes no
            // child.
            if (!_registeredDataLayers.Remove(subLayer))
            {
                // The sub layer to remove wasn't added, return.
                return;
            }

            var layerToDelete = ChildLayers.FirstOrDefault(l => l.ContentId.Equals(subLayer.ContentId)) as MapObjectSubLayer;
            if (layerToDelete == null)
            {
                return;
            }

            layerToDelete.HasDrawData.OnValueChanged -= RefreshHasMapObjects;
            UnRegisterAddedLayer(layerToDelete);
            // Handlers are detached before deletion, and HasDrawData is then recomputed because
            // the removed child may have been the only one with data.
            layerToDelete.DeleteLayer();
            RefreshHasMapObjects();
        }

        /// <summary>
        /// Example: a polygon layer with loaded content but no map objects is inactive, while any
        /// other layer whose content is only loading is active.
        /// </summary>
        protected override bool GetIsOverrideInactive()
        {
            var state = Content.State;
            bool GetIsActive() => IsPolygonLayer
                             ? HasDrawData
                             : HasDrawData || state.HasContent || state.Loading.Value != ContentLoadingState.Initial;
            return !GetIsActive();
        }
    }
}
