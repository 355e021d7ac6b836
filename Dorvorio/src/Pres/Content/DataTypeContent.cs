/*
 * Collects every MapObjectSubLayer of one DataType into a single view: a merged object list,
 * summed counts and OR-ed flags. AddLayer subscribes to a layer's events, and the layer's
 * OnOverrideInactive or OnDeleting leads to RemoveLayer, which unsubscribes them. Objects that
 * arrive get the ids of every current filter, and later filter additions and removals are pushed
 * to all held objects. The filters are set up and loaded from the user's saved settings each time
 * HasMapObjects turns true. They are deleted once the last object is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Filters;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Startup;
using UnityEngine;

namespace Dorvorio.Pres.Content
{
    public class DataTypeContent
    {
        public readonly DataType DataType;
        public Action OnMapObjectCollectionChanged { get; set; }
        public Action<IEnumerable<MapObject>> OnMapObjectsAdded;
        public Action<IEnumerable<MapObject>> OnMapObjectsRemoved;
        public Action OnActiveMapObjectsChanged { get; set; }
        public readonly FilterCollection Filters;

        /// <summary>
        /// The objects gathered from layer events, kept in the order produced by
        /// AddRangeAlphabetically. AllMapObjects instead reads the layers live.
        /// </summary>
        public IEnumerable<MapObject> MapObjects => _mapObjects;
        
        /// <summary>
        /// Summed from the layers, not from _mapObjects. For example, layers holding 3 and 5
        /// objects give 8.
        /// </summary>
        public int MapObjectCount => _layers.Select(l => l.MapObjectCount).Sum();
        public int ActiveMapObjectCount => _layers.Select(l => l.ActiveMapObjectCount).Sum();

        private readonly List<MapObject> _mapObjects = new List<MapObject>();

        public readonly BoolWatchable HasMapObjects = new BoolWatchable();
        public readonly BoolWatchable IsBeingFiltered = new BoolWatchable();
        public readonly BoolWatchable IsBeingCustomOverridden = new BoolWatchable(false);

        private readonly List<MapObjectSubLayer> _layers = new List<MapObjectSubLayer>();

        public readonly BoolWatchable IsLoadingContent = new BoolWatchable();
        /// <summary>
        /// Contents of this type that are still loading. Each content is listed at most once.
        /// </summary>
        private readonly List<IContent> _relatedLoadingContents = new List<IContent>();
        
        private readonly WatchableList<IMapObjectIdentifier> _watchableList = new WatchableList<IMapObjectIdentifier>();
        

        public DataTypeContent(DataType dataType)
        {
            DataType = dataType;
            Filters = new FilterCollection(this, GetHasLegacyFilters(dataType));
            // Keeps every held object in step with filters added or removed later.
            Filters.OnFilterAddedNew += filter => _mapObjects.ForEach(m => m.AddFilterId(filter.Id));
            Filters.OnFilterRemovedNew += filter => _mapObjects.ForEach(m => m.RemoveFilterId(filter.Id));
            
            // Runs only on a change to true. The filters are built when objects first become
            // drawable, not when this instance is constructed.
            HasMapObjects.OnChanged += hasMapObjects =>
            {
                if (hasMapObjects) InitializeFilters();
            };
        }

        /// <summary>
        /// Adding a content twice is ignored, so one false call clears it. For example, if A and B
        /// are loading and A finishes, IsLoadingContent stays true until B also reports false.
        /// </summary>
        public void NotifyLoadingContent(IContent content, bool isLoading)
        {
            if (isLoading)
            {
                if (!_relatedLoadingContents.Contains(content))
                    _relatedLoadingContents.Add(content);
            }
            else
                _relatedLoadingContents.Remove(content);

            RefreshIsLoading();
        }

        private void RefreshIsLoading()
        {
            IsLoadingContent.Value = _relatedLoadingContents.Any();
        }
        
        private void AddMapObjects(IEnumerable<MapObject> mapObjects)
        {
            // Listeners are notified before the new objects get their filter ids, so they may see
            // objects that have no filter ids yet.
            _mapObjects.AddRangeAlphabetically(mapObjects);
            OnMapObjectCollectionChanged?.Invoke();
            OnMapObjectsAdded?.Invoke(mapObjects);
            Filters.TrySetInitialSettings();

            // Each new object gets the ids of both the legacy and the newer filter sets.
            foreach (MapObject mapObject in mapObjects)
            {
                mapObject.AddFilterIds(Filters.IdsLegacy);
                mapObject.AddFilterIds(Filters.IdsNew);
            }
        }
        
        private void RemoveMapObjects(IEnumerable<MapObject> mapObjects)
        {
            foreach (MapObject mapObject in mapObjects)
            {
                _mapObjects.Remove(mapObject);
            }

            OnMapObjectCollectionChanged?.Invoke();
            OnMapObjectsRemoved?.Invoke(mapObjects);
            
            //If we don't have a map object in the content then we need to reset the filters.
            //Basically assume it is a fresh load.
            if (MapObjectCount <= 0)
            {
                HasMapObjects.Value = false;
                Filters.DeleteAllFilters();
            }
        }
        
        public void AddLayer(MapObjectSubLayer layer)
        {
            // Skipping a layer already present keeps its handlers from being subscribed twice and
            // its objects from being added twice.
            if (_layers.Contains(layer))
                return;

            _layers.Add(layer);
            
            layer.OnMapObjectsAdded += AddMapObjects;
            layer.OnMapObjectsRemoved += RemoveMapObjects;
            layer.HasDrawData.OnValueChanged += RefreshHasMapObjects;
            layer.IsBeingFiltered.OnValueChanged += RefreshIsBeingFiltered;
            layer.OnActiveMapObjectsChanged += DirtyActiveMapObjects;
            layer.MapObjectCustomOverrideIds.OnValueChanged += RefreshIsBeingCustomOverridden; 
            
            // Objects the layer already holds arrive through the same path as later additions, so
            // they are sorted, announced and given filter ids.
            AddMapObjects(layer.MapObjects);
            RefreshHasMapObjects();

            // One local handler serves both events, so either an inactive override or a deletion
            // detaches the layer.
            void DeleteLayer() => RemoveLayer(layer);
            layer.OnOverrideInactive += DeleteLayer;
            layer.OnDeleting += DeleteLayer;
        }

        private void RemoveLayer(MapObjectSubLayer layer)
        {
            _layers.Remove(layer);
            
            layer.OnMapObjectsAdded -= AddMapObjects;
            layer.OnMapObjectsRemoved -= RemoveMapObjects;
            layer.HasDrawData.OnValueChanged -= RefreshHasMapObjects;
            layer.IsBeingFiltered.OnValueChanged -= RefreshIsBeingFiltered;
            layer.OnActiveMapObjectsChanged -= DirtyActiveMapObjects;
            layer.MapObjectCustomOverrideIds.OnValueChanged -= RefreshIsBeingCustomOverridden;
            
            // Unsubscribing first means the layer's own later events can no longer reach this
            // instance. Afterwards every derived flag is recomputed from the remaining layers.
            RemoveMapObjects(layer.MapObjects);
            RefreshHasMapObjects();
            RefreshIsBeingFiltered();
            RefreshIsBeingCustomOverridden();
        }

        private void DirtyActiveMapObjects()
        {
            // Defers the notification to the next frame. The key is built from the DataType, so
            // for Wellbore it is "Wellbore_activeMapObjects".
            InputHandler.Instance.CallNextFrameId($"{DataType}_activeMapObjects",
                () => OnActiveMapObjectsChanged?.Invoke());
        }

        private void RefreshHasMapObjects()
        {
            HasMapObjects.Value = _layers.Any(l => l.HasDrawData);
        }
        
        private void RefreshIsBeingFiltered()
        {
            IsBeingFiltered.Value = _layers.Any(l => l.IsBeingFiltered);
        }

        private void RefreshIsBeingCustomOverridden()
        {
            IsBeingCustomOverridden.Value = _layers.Any(l => l.MapObjectCustomOverrideIds.Any());
        }

        private void InitializeFilters()
        {
            // The filters are built first. Saved settings then add custom filters on top, and each
            // return below leaves only those built filters.
            Filters.InitializeFilters();
            
            //Loads user's filter settings.
            FilterSettings settings = ApplicationSettings.UserPreferences.FilterSettings;
            if(settings.Settings == null || !settings.Settings.TryGetValue(DataType, out ContentFilterSettings contentSettings)) return;
            if(!contentSettings.HasSettings) return;
            
            // Only specs for this DataType are used. With none available, no saved filter could be
            // restored.
            List<FilterSpecs> availableFiltersSpec = FilterManager.Instance.CurrentAvailableFiltersSpec
                .Where(f => f.DataType == DataType).ToList();
            if (availableFiltersSpec.Count == 0)
            {
                Debug.LogWarning($"No filters available for {DataType} in initialize filters");
                return;
            }

            foreach (var setting in contentSettings.AdvanceFilterSettings)
            { 
                // A saved filter that refers to a spec no longer available for this type is
                // skipped.
                int specIndex = availableFiltersSpec.FindIndex(f => f.ContentId == setting.Key);
                if (specIndex < 0) continue;
                // The filter joins the collection before its saved value is applied.
                FilterModelCustom filter = new FilterModelCustom(availableFiltersSpec[specIndex], this);
                Filters.AddFilter(filter);
                filter.SetValue(setting.Value.Value);
            }
        }

        /// <summary>
        /// Only the newer filters are searched. When the id is not found, the callback receives
        /// false and nothing is deleted. Otherwise the callback is passed on to the collection's
        /// delete.
        /// </summary>
        public void DeleteFilter(Guid filterId, Action<bool> isFilterDeleted)
        {
            IFilterModel filterToDelete = Filters.AllNew.FirstOrDefault(f => f.Id == filterId);
            if (filterToDelete == null)
            {
                isFilterDeleted?.Invoke(false);
                return;
            }
            
            Filters.DeleteFilter(filterToDelete, isFilterDeleted);
        }

        private void InitializeSearch()
        {
        }

        /// <summary>
        /// Only these types get legacy filters alongside the newer ones (those FilterCollection.InitializeFilters makes).
        /// </summary>
        private static bool GetHasLegacyFilters(DataType type) => type
            is DataType.Wellbore
            or DataType.Prospect
            or DataType.Discovery
            or DataType.Field
            or DataType.Licence;

        public WatchableList<IMapObjectIdentifier> GetWatchableList()
        {
            // Refills the same list instance from the current objects on every call, so callers
            // share one list that tracks the latest contents.
            _watchableList.ReplaceAllWith(_mapObjects, false);
            return _watchableList;
        }

        public IEnumerable<MapObject> AllMapObjects => _layers.SelectMany(l => l.MapObjects);
        public MapObject FindById(Guid id) => AllMapObjects.FirstOrDefault(m => m.ContentId.Equals(id));

        public MapObject FindByName(string name)
            => AllMapObjects.FirstOrDefault(m => m.Name.Value.Equals(name));
    }
}
