/*
 * Tracks a set of map objects, plus objects copied in from attached child collections, and exposes
 * watchable counts for them. Add and Remove hook each object's IsActive changes and raise OnAdded
 * or OnRemoved. They then schedule next-frame refreshes of HasMapObjects, TotalCount and
 * ActiveCount rather than updating them at once. A parent subscribes to a child's OnAdded and
 * OnRemoved, so child changes flow up the chain. A change in TotalCount or ActiveCount recomputes
 * IsBeingFiltered and can raise OnCollectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.Utils.Collections;

namespace Dorvorio.Pres.MapObjects
{
	public class MapObjectCollection : AbstractEnumerable<MapObject>, IDisposable
	{
		public readonly BoolWatchable HasMapObjects = new BoolWatchable();
		public readonly IntWatchable TotalCount = new IntWatchable();
		public readonly IntWatchable ActiveCount = new IntWatchable();
		public readonly BoolWatchable IsBeingFiltered = new BoolWatchable();
		
		private readonly Guid _id = Guid.NewGuid();
		private readonly List<MapObjectCollection> _childCollections = new List<MapObjectCollection>();

		private readonly List<MapObject> _mapObjects = new List<MapObject>();
		
		public Action<IEnumerable<MapObject>> OnAdded;
		public Action<IEnumerable<MapObject>> OnRemoved;
		public Action OnCollectionChanged;
		public Action OnActiveChanged;

		public MapObjectCollection()
		{
			// Invokes whatever delegate OnCollectionChanged holds when the total count changes.
			TotalCount.OnValueChanged += () => OnCollectionChanged?.Invoke();
			TotalCount.OnValueChanged += RefreshIsBeingFiltered;
			ActiveCount.OnValueChanged += RefreshIsBeingFiltered;
			return;

			// True whenever some objects are inactive, for example 10 total and 7 active gives
			// true. It is run from both count watchers, so either count changing re-evaluates it.
			void RefreshIsBeingFiltered()
			{
				IsBeingFiltered.Value = TotalCount.Value != ActiveCount.Value;
			}
		}

		public void Add(MapObject mapObject) => Add(new[] { mapObject });
		
		public void Add(IEnumerable<MapObject> mapObjects)
		{
			// The input is copied to an array unless it already is one, so a lazy sequence is
			// enumerated only once and the same items are passed to OnAdded.
			var mapObjArr = mapObjects as MapObject[] ?? mapObjects.ToArray();
			_mapObjects.AddRange(mapObjArr);
			foreach (var m in mapObjArr)
			{
				// Each added object's activity toggle re-schedules the active count and the
				// OnActiveChanged notification; Remove unhooks the same two handlers.
				m.IsActive.OnValueChanged += DirtyActiveCount;
				m.IsActive.OnValueChanged += DirtyActiveMapObjectsChanged;
			}
			
			// An empty input raises no event and schedules no refresh.
			if (mapObjArr.Length != 0) {
				OnAdded?.Invoke(mapObjArr);
				DirtyAll();
			}
		}

		public void AddCollection(MapObjectCollection collection)
		{
			_childCollections.Add(collection);
			
			// Copies the child's current objects into this list, so later counts include them
			// directly.
			Add(collection);
			// Objects added to or removed from the child later are mirrored here through these
			// subscriptions, and from here on to this collection's own parents.
			collection.OnAdded += Add;
			collection.OnRemoved += RemoveRange;
		}

		public bool Remove(MapObject mapObject) => Remove(new[] { mapObject });

		private void RemoveRange(IEnumerable<MapObject> mapObjects)
		{
			Remove(mapObjects);
		}
		
		public bool Remove(IEnumerable<MapObject> mapObjects) {
			var mapObjArr = mapObjects as MapObject[] ?? mapObjects.ToArray();
			var removed = false;
			foreach (var m in mapObjArr)
			{
				// The result is true if at least one object was found and removed. Handlers are
				// unhooked and OnRemoved still receives the whole array even for objects that were
				// not present.
				if (_mapObjects.SwapRemove(m) && !removed) removed = true;
				
				m.IsActive.OnValueChanged -= DirtyActiveCount;
				m.IsActive.OnValueChanged -= DirtyActiveMapObjectsChanged;
			}
			
			if (mapObjArr.Length != 0) {
				OnRemoved?.Invoke(mapObjArr);
				DirtyAll();
			}
			return removed;
		}

		public void RemoveCollection(MapObjectCollection collection)
		{
			_childCollections.Remove(collection);
			
			Remove(collection);
			collection.OnAdded -= Add;
			collection.OnRemoved -= RemoveRange;
		}

		/// <summary>
		/// The key joins this collection's Guid with the property name, so pending refreshes of
		/// different collections get distinct keys.
		/// </summary>
		private void Dirty(string id, Action action)
		{
			InputHandler.Instance.CallNextFrameId(string.Format("{0}_{1}", _id, id), action);
		}

		private void DirtyAll()
		{
			DirtyHasMapObjects();
			DirtyTotalCount();
			DirtyActiveCount();
		}

		private void DirtyHasMapObjects() => Dirty("hasMapObjects", RefreshHasMapObjects);
		private void DirtyTotalCount() => Dirty("totalCount", RefreshTotalCount);
		private void DirtyActiveCount() => Dirty("activeCount", RefreshActiveCount);
		private void DirtyActiveMapObjectsChanged() => Dirty("activeChanged", () => OnActiveChanged?.Invoke());

		private void RefreshHasMapObjects()
		{
			// Checks the children's HasMapObjects as well as the local list.
			HasMapObjects.Value = _mapObjects.Count > 0 || _childCollections.Any(c => c.HasMapObjects);
		}

		private void RefreshTotalCount()
		{
			TotalCount.Value = _mapObjects.Count;
		}

		private void RefreshActiveCount()
		{
			ActiveCount.Value = _mapObjects.Count(m => m.IsActive);
		}

		public void Clear()
		{
			// The list itself is passed, but Remove copies it with ToArray before removing, so
			// removal does not disturb the enumeration.
			Remove(_mapObjects);
			
			// A snapshot is iterated because RemoveCollection removes entries from
			// _childCollections.
			foreach (var c in _childCollections.ToList())
			{
				RemoveCollection(c);
			}
		}
		
		public override IEnumerator<MapObject> GetEnumerator()
		{
			return _mapObjects.GetEnumerator();
		}

		public void Dispose()
		{
			OnAdded = null;
			OnRemoved = null;
			OnCollectionChanged = null;
			
			HasMapObjects.RemoveAllListeners();
			TotalCount.RemoveAllListeners();
			ActiveCount.RemoveAllListeners();
			
			Clear();
		}
	}
}
