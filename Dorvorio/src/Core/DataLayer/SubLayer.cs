/*
 * Keeps the content ids of one sub-layer together with a cached object count, its data type and
 * data-set infos. Adding or removing ids updates the count and raises OnDataAdded or
 * OnDataRemoved, then OnUpdated, which a parent DataSource listens to. While the layer is loaded,
 * removal also deletes map objects through ContentManager, and Sync overwrites the fields from a
 * transfer object before reconciling the ids.
 */
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.IO.DataSources;
using Dorvorio.Models.DataSourceLayer;
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.Utils.Collections;
using UnityEngine;

namespace Dorvorio.Core.DataLayer
{
    public class SubLayer : IEditableSublayer, IEquatable<SubLayer>
    {
        public SWatchable<LoadingState> State { get; } = new SWatchable<LoadingState>();

        public IEditableDataSource Parent { get; set; }
        public Guid ContentId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DataTypeInfo DataTypeInfo { get; set; }
        public DataSetInfo[] SetInfos { get; set; }
        private readonly List<Guid> _layerContent;

        public int NumberOfObjects { get; private set; }
        public List<Guid> LayerContent => _layerContent;

        public event Action<IEnumerable<Guid>> OnDataAdded;
        public event Action<IEnumerable<Guid>> OnDataRemoved;
        public event Action OnUpdated;

        public SubLayer(Guid contentId, string name, string description, DataTypeInfo dataTypeInfo,
            DataSetInfo[] sourceInfo, List<Guid> content)
        {
            ContentId = contentId;
            Name = name;
            Description = description;
            DataTypeInfo = dataTypeInfo;
            SetInfos = sourceInfo ?? Array.Empty<DataSetInfo>();
            // The passed list itself becomes the backing list, so changes made through
            // LayerContent are visible to the caller; null starts an empty list.
            _layerContent = content ?? new List<Guid>();
            NumberOfObjects = LayerContent.Count;
        }

        public void AddContent(Guid id, bool newlyImported)
        {
            AddContent(new[] {id}, newlyImported);
        }

        public void AddContent(IEnumerable<Guid> ids, bool newlyImported)
        {
            // Checked before adding, since the event rule below depends on whether the layer
            // started empty.
            var isEmpty = NumberOfObjects == 0;
            var idsArr = ids as Guid[] ?? ids.ToArray();
            Debug.Log($"SubLayer: Adding {idsArr.Length} objects to {Name}. newlyImported: {newlyImported}");
            LayerContent.AddRange(idsArr);

            NumberOfObjects = LayerContent.Count;

            // OnDataAdded is skipped only for a newly imported batch into an empty layer:
            // importing 5 ids into an empty layer raises only OnUpdated, while adding them to a
            // layer holding 3 raises both.
            if (!newlyImported || !isEmpty)
            {
                OnDataAdded?.Invoke(idsArr);
            }

            OnUpdated?.Invoke();
        }

        public string GetContentType()
        {
            return DataTypeInfo.ContentType;
        }

        public void RemoveContent(Guid id)
        {
            RemoveContent(new[] {id});
        }

        public void RemoveContent(IEnumerable<Guid> ids)
        {
            var idsArr = ids as Guid[] ?? ids.ToArray();
            var anyRemoved = false;
            foreach (var id in idsArr)
            {
                // Remove drops only the first match, so a duplicated id stays in the list once
                // more.
                if (LayerContent.Remove(id))
                {
                    anyRemoved = true;
                }
                else
                {
                    Debug.LogError($"Failed removing id: {id} from layer: {Name}, {ContentId}");
                }

                // Runs for every id while the layer is loaded, including ids that were not found
                // in the list.
                if (State == LoadingState.Loaded)
                {
                    ContentManager.Instance.DeleteMapObjectFromId(id);
                }
            }

            if (!anyRemoved) return;

            NumberOfObjects = LayerContent.Count;
            OnDataRemoved?.Invoke(idsArr);
            
            OnUpdated?.Invoke();
        }

        public void Rename(string newName)
        {
            Name = newName;
            OnUpdated?.Invoke();
        }

        public void Sync(SubLayerDto dto)
        {
            Name = dto.Name;
            Description = dto.Description;
            DataTypeInfo = dto.DataTypeInfoDto.ToObject();
            SetInfos = dto.SetInfos?.Select(i => i.ToObject())?.ToArray() ?? Array.Empty<DataSetInfo>();
            // The DTO's count is taken first; AddContent or RemoveContent below reset it to the
            // list length if any ids change.
            NumberOfObjects = dto.NumberOfObjects;

            // Ids handed to the first callback are added with newlyImported false, so OnDataAdded
            // fires for them; ids handed to the second go through RemoveContent, and no third
            // callback is given.
            dto.LayerContent.SyncCollection(_layerContent, ids => { AddContent(ids, false); }, RemoveContent, null);

            OnUpdated?.Invoke();
        }

        public bool CanLoad()
        {
            // Loadable only from NotLoaded and only when the cached count shows at least one
            // object.
            return State.Value == LoadingState.NotLoaded && NumberOfObjects > 0;
        }

        public bool CanUnload()
        {
            return State.Value == LoadingState.Loaded;
        }

        public void Dispose()
        {
            // Clearing the events also drops the parent's lambdas; state listeners are removed
            // only after the reset to NotInitialized.
            OnDataAdded = null;
            OnDataRemoved = null;
            OnUpdated = null;
            State.Value = LoadingState.NotInitialized;
            State.RemoveAllListeners();
        }

        public override string ToString()
        {
            return $"{DataTypeInfo.Type.Name(true)}: {Name}";
        }

        public bool Equals(SubLayer other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            return ContentId.Equals(other.ContentId);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((SubLayer)obj);
        }

        public override int GetHashCode()
        {
            return ContentId.GetHashCode();
        }
    }
}
