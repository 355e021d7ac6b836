/*
 * Holds a layer's map objects in an alphabetically ordered list and tracks how many there are and
 * how many are active. Adding or removing objects raises OnMapObjectsAdded or OnMapObjectsRemoved,
 * and both feed OnMapObjectCollectionChanged. That event recounts all objects and schedules an
 * active recount, which in turn raises OnActiveMapObjectsChanged and sets IsBeingFiltered. A
 * ColorableAttribute is built whenever the data layer state becomes Loaded, and disposing the
 * layer disposes every map object it holds.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Watchables;
using Dorvorio.IO.DataSources;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.Internal.DataManagement;
using UnityEngine;
using DataSubLayer = Dorvorio.Core.DataLayer.SubLayer;

namespace Dorvorio.Pres.Layers
{
    public class MapObjectSubLayer : SubLayer
    {
        #region MapObjects
        public IEnumerable<MapObject> MapObjects => _mapObjects;
        private readonly WatchableList<MapObject> _mapObjects = new();

        public Action<IEnumerable<MapObject>> OnMapObjectsAdded { get; set; }
        public Action<IEnumerable<MapObject>> OnMapObjectsRemoved { get; set; }
        public Action OnMapObjectCollectionChanged { get; set; }
        public Action OnActiveMapObjectsChanged { get; set; }
        #endregion MapObjects
        
        #region Attributes
        public bool HasAttributes => ColorableAttribute?.HasAttributes ?? false;
        /// <summary>
        /// Zero when no ColorableAttribute exists yet or it reports no attributes.
        /// </summary>
        public int AttributesCount => HasAttributes ? ColorableAttribute.AttributeWithPresetColor.Length : 0;
        public ColorableAttribute ColorableAttribute { get; private set; }
        #endregion Attributes

        #region MapObjectCounts
        public int MapObjectCount => _mapObjectCount;
        public int ActiveMapObjectCount => _activeMapObjectCount;

        private int _mapObjectCount;
        private int _activeMapObjectCount;
        #endregion MapObjectCounts
        
        #region Filtering
        public readonly BoolWatchable IsBeingFiltered = new();
        public readonly WatchableList<Guid> MapObjectCustomOverrideIds = new();
        #endregion Filtering
        
        public readonly string ContentType;
        
        public MapObjectSubLayer(DataSubLayer dataLayer, MapObjectMainLayer parent)
            : base(dataLayer.Name, dataLayer.ContentId, parent, dataLayer.DataTypeInfo.Type)
        {
            // Renames of the data sub layer are copied into the settings, which back Name.
            dataLayer.OnUpdated += () => { Settings.Name = dataLayer.Name; };

            OnMapObjectsAdded += _ => OnMapObjectCollectionChanged?.Invoke();
            ContentType = dataLayer.DataTypeInfo.ContentType;
            
            OnMapObjectsRemoved += _ => OnMapObjectCollectionChanged?.Invoke();
            OnMapObjectCollectionChanged += () =>
            {
                CountMapObjects();
                DirtyActiveMapObjects();
            };

            OnActiveMapObjectsChanged += (() =>
            {
                // Filtering is flagged whenever the counts differ: 10 objects with 7 active gives
                // true, and 0 with 0 gives false.
                IsBeingFiltered.Value = !(_activeMapObjectCount == _mapObjectCount);
            });

            // Each transition to Loaded replaces ColorableAttribute with a new instance built from
            // this layer.
            dataLayer.State.OnChanged += TryGetColorAttributes;

            RefreshIsOverrideInactive();
        }

        private void TryGetColorAttributes(LoadingState state)
        {
            if (state == LoadingState.Loaded)
            {
                ColorableAttribute = new ColorableAttribute(this);
            }
        }

        public MapObject FindByName(string name) => MapObjects.FirstOrDefault(x => x.Name.Value.Equals(name));
        public MapObject FindById(System.Guid id) => MapObjects.FirstOrDefault(x => x.ContentId.Equals(id));

        public void AddMapObjects(IEnumerable<MapObject> mapObjects)
        {
            // Arrays are used as given, and any other sequence is materialized once so it is not
            // enumerated twice.
            var newMOs = mapObjects is MapObject[] arr ? arr : mapObjects.ToArray();
            if (!newMOs.HasContent())
            {
                return;
            }

            _mapObjects.AddRangeAlphabetically(newMOs);

            foreach (var mapObject in newMOs)
            {
                // Toggling IsActive on any added object schedules a new active count.
                mapObject.IsActive.OnValueChanged += DirtyActiveMapObjects;

                // An object of a different data type is still kept; only an error is logged.
                if (mapObject.DataType != DataType)
                {
                    Debug.LogError($"Added {mapObject.Name} ({mapObject.DataType}) to layer {Name} ({DataType}), this is not supported and might cause issues");
                }
            }
            
            OnMapObjectsAdded?.Invoke(newMOs);
            // Counting here keeps HasDrawData current even if OnMapObjectsAdded, which has a
            // public setter, no longer triggers the recount.
            CountMapObjects();
        }

        /// <summary>
        /// The list is reused between calls: whatever OnMapObjectsRemoved receives is cleared on
        /// the next removal, so handlers must copy it to keep it.
        /// </summary>
        private readonly List<MapObject> _removedCache = new List<MapObject>();
        public void RemoveAndDeleteMapObjects(IEnumerable<MapObject> mapObjects)
        {
            _removedCache.Clear();
            foreach (var mo in mapObjects)
            {
                var deleteSuccess = _mapObjects.Remove(mo);
                // Each object is disposed whether or not it was in this layer, but only the ones
                // actually removed are reported.
                mo.Dispose();

                if (deleteSuccess)
                {
                    _removedCache.Add(mo);
                }
                else
                {
                    Debug.LogError($"Failed removing {mo.Name} from layer: {Name}");
                }
            }

            // Nothing is raised or recounted when no object was removed.
            if (_removedCache.Count == 0)
            {
                return;
            }
            
            OnMapObjectsRemoved?.Invoke(_removedCache);
            CountMapObjects();
            DirtyActiveMapObjects();
        }

        private void CountMapObjects()
        {
            _mapObjectCount = _mapObjects.Count;
            // HasDrawData follows the total count, and through the base class it drives
            // IsOverrideInactive.
            HasDrawData.Value = _mapObjectCount > 0;
        }

        private void CountActiveMapObjects() => _activeMapObjectCount = MapObjects.Count(m => m.IsActive);

        /// <summary>
        /// The active count and OnActiveMapObjectsChanged run in a callback handed to
        /// InputHandler.CallNextFrameId under an id built from ContentId, so ActiveMapObjectCount
        /// can lag MapObjectCount until that callback runs.
        /// </summary>
        private void DirtyActiveMapObjects() 
            => InputHandler.Instance.CallNextFrameId($"{ContentId}_activeMapObjects", () =>
            {
                CountActiveMapObjects();
                OnActiveMapObjectsChanged?.Invoke();
            }); 
        
        public virtual MapObjectSubLayer GetLayer(MapObject mapObject) => this;
        
        protected override bool GetIsOverrideInactive()
        {
            var parent = Parent as MapObjectMainLayer;
            var state = Parent.Content.State;
            // Uses the same rule as MapObjectMainLayer, but with this layer's HasDrawData and the
            // parent's content state; a parent of another type skips the polygon branch.
            bool GetIsActive() => parent != null && parent.IsPolygonLayer
                             ? HasDrawData
                             : HasDrawData || state.HasContent || state.Loading.Value != ContentLoadingState.Initial;
            return !GetIsActive();
        }

        /// <summary>
        /// Objects are disposed and cleared without raising OnMapObjectsRemoved.
        /// </summary>
        protected override void OnDispose()
        {
            foreach (var mo in _mapObjects)
            {
                mo.Dispose();
            }
            _mapObjects.Clear();
            Debug.Log("Disposed and cleared MapObject layer " + Name);
        }
    }
}
