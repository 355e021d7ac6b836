/*
 * Groups editable sub-layers under one content id and re-raises their changes to its own
 * listeners. Adding a sub-layer sets its Parent and subscribes to its data, state and update
 * events; content changes and sub-layer additions or removals go through Dirty, which hands Sync
 * to InputHandler so OnUpdated is raised from there. Synch reconciles fields and sub-layers with a
 * transfer object, and loading or unloading is delegated to ContentManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.IO.DataSources;
using Dorvorio.Models;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.Utils.Collections;
using UnityEngine;
using Sirenix.Utilities;
using Dorvorio.Core.Watchables;
using Dorvorio.Core.PermissionHandling;

namespace Dorvorio.Core.DataLayer
{
    public class DataSource : IEquatable<DataSource>, IEditableDataSource, IPermissionObject
    {
        public SWatchable<ContentLoadingState> State { get; } = new SWatchable<ContentLoadingState>();
        
        private readonly List<IEditableSublayer> _changeableLayers = new List<IEditableSublayer>();

        public event Action<IEditableDataSource> OnUpdated;
        public event Action<IEditableDataSource> OnLoadedDataUpdated;
        public event Action<IEditableSublayer, IEnumerable<Guid>> OnDataAdded;
        public event Action<IEditableSublayer, IEnumerable<Guid>> OnDataRemoved;
        
        /// <summary>
        /// Static, so one handler list is shared by every DataSource; it is raised from
        /// TryUnloadEmptyDataSource after an emptied source is unloaded.
        /// </summary>
        public static Action OnAnyDataUnloaded;
        public PermissionLoader PermissionLoader => _permissionLoader;

        private PermissionLoader _permissionLoader;

        public Guid ContentId { get ; set; }
        public string Name { get; private set; }
        /// <summary>
        /// Uses the sprite of the first sub-layer's data type, and falls back to a lookup by Name
        /// when there are no sub-layers or that sprite is null.
        /// </summary>
        public Sprite Icon => SubLayers.FirstOrDefault()?.DataTypeInfo.Type.Sprite() ?? Name.TryGetSprite();
        public string Description { get; set; }
        public DateTime UpdatedOn { get; set; }

        // IEditableDataSource interface
        public IEnumerable<IEditableSublayer> SubLayers => _changeableLayers;

        /// <summary>
        /// Relies on LoadingState values: only states greater than NotLoaded count as loaded here.
        /// </summary>
        public IEnumerable<IEditableSublayer> LoadedSubLayers =>
            _changeableLayers.Where(l => l.State.Value > LoadingState.NotLoaded);

        public int SubLayerCount => _changeableLayers.Count;

        public IEnumerable<DataSetInfo> UniqueDataSetInfos => _changeableLayers.SelectMany(x => x.SetInfos).Distinct();

        public DataSource(Guid contentId, string name, string description, DateTime updatedOn) : this(contentId, name,
            description, updatedOn, new List<IEditableSublayer>())
        {
        }

        /// <summary>
        /// A null SubLayers list gives a source with no layers; each DTO is converted with ToObject
        /// and cast, which throws if the result is not an IEditableSublayer.
        /// </summary>
        public DataSource(DataSourceDto dto) : this(dto.ContentId, dto.Name, dto.Description, dto.UpdatedOn,
            dto.SubLayers?.Select(l => (IEditableSublayer) l.ToObject()))
        {
        }

        private DataSource(Guid contentId, string name, string description, DateTime updatedOn,
            IEnumerable<IEditableSublayer> layers)
        {
            ContentId = contentId;
            Name = name;
            Description = description;
            UpdatedOn = updatedOn;
            _permissionLoader = new PermissionLoader(ContentId, name);
            if (layers != null)
            {
                foreach (var layer in layers)
                {
                    // Passing false attaches the layer without calling Dirty, so constructing a
                    // source schedules no sync.
                    AddSubLayer(layer, false);
                }
            }
        }

        private void LoadedDataChanged()
        {
            OnLoadedDataUpdated?.Invoke(this);
        }

        private void Dirty()
        {
            // The key includes ContentId, so each source schedules its own Sync; OnUpdated is
            // raised from that callback rather than here.
            InputHandler.Instance.CallNextFrameId($"datasource-sync_{ContentId}", Sync);
        }

        private void Sync()
        {
            OnUpdated?.Invoke(this);
        }

        public void AddSubLayer(IEditableSublayer subLayer)
        {
            AddSubLayer(subLayer, true);
        }

        private void AddSubLayer(IEditableSublayer subLayer, bool dirty)
        {
            _changeableLayers.Add(subLayer);
            subLayer.Parent = this;

            // These lambdas are not unsubscribed in RemoveSubLayer; for a SubLayer, its Dispose
            // clears these events instead.
            subLayer.OnDataAdded += f => DataAdded(subLayer, f);

            subLayer.OnDataRemoved += f => DataRemoved(subLayer, f);

            subLayer.State.OnValueChanged += LoadedDataChanged;

            subLayer.OnUpdated += Dirty;

            if (dirty)
            {
                Dirty();
            }
        }

        public void RemoveSubLayer(IEditableSublayer subLayer)
        {
            // Handlers are detached before Dispose, so Dispose resetting the state raises no
            // further LoadedDataChanged here; listeners are told afterwards, once the list no
            // longer holds the layer.
            _changeableLayers.Remove(subLayer);
            subLayer.OnUpdated -= Dirty;
            subLayer.State.OnValueChanged -= LoadedDataChanged;
            subLayer.Dispose();
            Dirty();
            LoadedDataChanged();

            // The empty check runs when the timer fires, so a layer added in the meantime keeps
            // the source loaded.
            InputHandler.Instance.CallTimerId(ContentId.ToString(), 1, TryUnloadEmptyDataSource);
        }

        private void DataAdded(IEditableSublayer layer, IEnumerable<Guid> ids)
        {
            OnDataAdded?.Invoke(layer, ids);
            Dirty();
        }

        private void DataRemoved(IEditableSublayer layer, IEnumerable<Guid> ids)
        {
            OnDataRemoved?.Invoke(layer, ids);
            Dirty();
        }

        // Adds the given content ids to the given sub layer.
        public void AddDataToSubLayer(IEditableSublayer layer, IEnumerable<Guid> contentIds, bool newlyImported)
        {
            var subLayer = layer;

            if (subLayer == null)
            {
                throw new NullReferenceException("AddDataToSubLayer: can't find layer " + layer.Name);
            }

            // The sub-layer raises its own events, which the handlers wired in AddSubLayer forward
            // and turn into a Dirty call.
            subLayer.AddContent(contentIds, newlyImported);
        }

        public void Rename(string newName)
        {
            Name = newName;
            OnUpdated?.Invoke(this);
        }

        public void Synch(DataSourceDto dto)
        {
            Name = dto.Name;
            Description = dto.Description;
            UpdatedOn = dto.UpdatedOn;

            // The first callback builds a sub-layer from the matching DTO and adds it through the
            // public overload, the second removes the existing layer with that id, and the third
            // updates the existing layer, cast to SubLayer, from its DTO.
            SubLayers.Select(l => l.ContentId).SyncCollection(dto.SubLayers.Select(l => l.ContentId),
                layerId =>
                {
                    var subLayerDto = dto.SubLayers.First(l => l.ContentId.Equals(layerId));
                    var subLayerObject = subLayerDto.ToObject();
                    AddSubLayer(subLayerObject);
                },
                layerId =>
                {
                    var subLayerObject = SubLayers.First(l => l.ContentId.Equals(layerId));
                    RemoveSubLayer(subLayerObject);
                }, layerId =>
                {
                    var subLayerDto = dto.SubLayers.First(l => l.ContentId.Equals(layerId));
                    var subLayerObject = SubLayers.First(l => l.ContentId.Equals(layerId)) as SubLayer;
                    subLayerObject.Sync(subLayerDto);
                });

            // Raised directly once more after the reconcile, in addition to any syncs queued by
            // Dirty.
            OnUpdated?.Invoke(this);
        }
        
        public bool CanLoad()
        {
            // True when at least one sub-layer can be loaded; every layer is treated as a
            // SubLayer.
            return SubLayers.HasAny(l => (l as SubLayer).CanLoad());
        }

        public bool CanUnload()
        {
            return SubLayers.HasAny(l => (l as SubLayer).CanUnload());
        }

        public void LoadAndDrawData(IEnumerable<IEditableSublayer> layers)
        {
            ContentManager.Instance.LoadAndDrawData(this, layers);
            
        }

        public void UnloadData(IEnumerable<IEditableSublayer> layers)
        {
            ContentManager.Instance.UnLoadData(this, layers);
        }

        public void UnloadAllData()
        {
            ContentManager.Instance.RemoveData(ContentId);
        }

        private void TryUnloadEmptyDataSource()
        {
            if (SubLayerCount != 0) return;

            UnloadAllData();
            OnAnyDataUnloaded?.Invoke();
        }

        public void TryRemoveItem(Guid id)
        {
            // Removes the id from every sub-layer that lists it; RemoveContent changes that
            // layer's content list, not _changeableLayers, so this loop is not disturbed.
            foreach (var layer in _changeableLayers)
            {
                if (!layer.LayerContent.Contains(id)) continue;

                layer.RemoveContent(id);
            }
        }

        public IEnumerable<string> GetSources()
        {
            bool hasMissing = false;
            // hasMissing is set while the query runs, which happens at ToList, so it is read only
            // afterwards; owners B, blank, A, A give A, B, Not set.
            var values = SubLayers.SelectMany(l => l.SetInfos.Select(info =>
                {
                    var owner = info.Owner?.ShortName ?? info.OwnerName;
                    if (owner.IsNullOrWhitespace())
                    {
                        hasMissing = true;
                    }

                    return owner;
                })).Where(o => !o.IsNullOrWhitespace()).Distinct()
                .OrderBy(o => o).ToList();

            if (hasMissing)
            {
                values.Add("Not set");
            }
            
            return values;
        }

        public override string ToString()
        {
            return Name;
        }

        public bool Equals(DataSource other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            // Equality and GetHashCode both use only ContentId, so two instances with the same id
            // act as the same key.
            return ContentId.Equals(other.ContentId);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((DataSource)obj);
        }

        public override int GetHashCode()
        {
            return ContentId.GetHashCode();
        }
    }
}
