/*
 * Renders the map objects of one sub-layer by indexing them in a quad tree and giving visualizers
 * only to objects inside the map camera's rectangle. Init builds the tree and subscribes to layer,
 * camera and cluster events. Those events call SetVisibilityDirty, which queues UpdateVisibility
 * for the next frame, or SetVisibilityDirtyDelayed, which waits half a second first.
 * UpdateVisibility queries the tree and starts a coroutine that creates visualizers, or reuses
 * cached ones, and shows or hides them in batches spread over frames. Showing and hiding switch
 * the visualizer's GameObject layer between two fixed indices rather than enabling or disabling
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects.GeoJson.Visualizers;
using Dorvorio.Pres.MonoBehaviours.Map.Content.Clusters;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.Utils;
using JetBrains.Annotations;
using UnityEngine;

namespace Dorvorio.Pres.MapObjects
{
	public class MapObjectLayerRenderer : MonoBehaviour
	{
		private Func<MapObject, MapObjectVisualizer> _getVisualizer;
		private Action<MapObjectVisualizer> _returnVisualizer;

		private QuadTree<MapObject> _quadTree;
		private MapObjectSubLayer _layer;

		public static Action OnAnyUpdated;
		private static CameraManager _camMan;
		private Coroutine _visibilityCoroutine;
		private static bool _isQuitting;
		private bool _isDestroyed;

		private int _visibleLayerIndex = 17;
		private int _hiddenLayerIndex = 16;
		private readonly HashSet<MapObject> _currentlyVisibleObjects = new();
		/// <summary>
		/// Maps each object to the visualizer it was given. Entries stay until the object leaves
		/// the layer, and ReturnVisualizers then hands them back through _returnVisualizer.
		/// </summary>
		private readonly Dictionary<MapObject, MapObjectVisualizer> _activeVisualizers = new();
		private bool IsInitialized => _layer != null;
		private readonly int MaxSubdivisionCount = 16;

		/// <summary>
		/// The camera manager singleton is fetched on first use and cached in a static shared by
		/// all renderers.
		/// </summary>
		private static CameraManager CamMan => _camMan ?? (_camMan = CameraManager.Instance);
		
		public MapObjectLayerRenderer Init(MapObjectSubLayer layer)
		{
			return Init(layer, m => VisualizerManager.GetVisualizer(m, transform, ViewType.Map), VisualizerManager.ReturnVisualizer);
		}

		/// <summary>
		/// Must run before the component does any visibility work: IsInitialized depends on _layer,
		/// and the quad tree does not exist until this point. The tree starts with the combined
		/// bounds of the objects present now.
		/// </summary>
		public MapObjectLayerRenderer Init(MapObjectSubLayer layer, Func<MapObject, MapObjectVisualizer> getVisualizer, Action<MapObjectVisualizer> returnVisualizer)
		{
			_layer = layer;
			this._getVisualizer = getVisualizer;
			_returnVisualizer = returnVisualizer;
			var mapObjArr = layer.MapObjects.ToArray();
			
			_quadTree = new QuadTree<MapObject>(GetBounds(mapObjArr), MaxSubdivisionCount, MaxSubdivisionCount);
			
			foreach (var m in mapObjArr)
			{
				Add(m);
				m.OnPropertiesUpdated += SetVisibilityDirty;
				m.OnGeometryUpdatedRef += RefreshBoundingBox;
			}
			
			layer.OnMapObjectsAdded += AddRange;
			layer.OnMapObjectsRemoved += RemoveRange;
			layer.OnMapObjectsRemoved += ReturnVisualizers;
			
			layer.IsVisible.OnValueChanged += SetVisibilityDirtyDelayed;
			CamMan.CurrentViewType.OnValueChanged += SetVisibilityDirtyDelayed;
			CamMan.OnCameraChangedLight += SetVisibilityDirty;
			layer.OnActiveMapObjectsChanged += SetVisibilityDirty;

			// Cluster subscriptions are made only when clustering is on and the layer holds point
			// data.
			if (ClusterRenderer.ClustersOn && layer.DataType.GeoType() == Shared.Models.GeoJson.GeoType.Point)
			{
				ClusterRenderer.OnScatterChanges += SetVisibilityDirty;
				layer.Settings.WatchableUseClusters.OnValueChanged += SetVisibilityDirty;
			}
			
			// The first visibility pass is delayed, like pass triggered by layer visibility or
			// view-type changes.
			SetVisibilityDirtyDelayed();

			return this;
		}

		private Rect GetBounds(MapObject mapObject) => GetBounds(new[] { mapObject });

		private Rect GetBounds(IEnumerable<MapObject> mapObjects)
		{
			return mapObjects.Select(m => m.BoundingBox.BoundsWorld).Combine();
		}

		/// <summary>
		/// Re-inserting the object rebuilds its place in the quad tree under its new bounds. Its
		/// handlers are unhooked and hooked again along the way.
		/// </summary>
		private void RefreshBoundingBox(MapObject mapObject)
		{
			RemoveRange(new[]{ mapObject });
			AddRange(new[]{ mapObject });
		}

		private void AddRange(IEnumerable<MapObject> mapObjects)
		{
			var mapObjArr = mapObjects as MapObject[] ?? mapObjects.ToArray();
			
			// The tree is widened before insertion so that objects outside the bounds taken at
			// Init can still be placed.
			_quadTree.ExtendBoundingBox(GetBounds(mapObjArr));
			foreach (var m in mapObjArr)
			{
				Add(m);
				m.OnPropertiesUpdated += SetVisibilityDirty;
				m.OnGeometryUpdatedRef += RefreshBoundingBox;
			}
			SetVisibilityDirty();
		}
		
		private void RemoveRange(IEnumerable<MapObject> mapObjects)
		{
			_quadTree.Remove(mapObjects);
			SetVisibilityDirty();
			
			foreach (var m in mapObjects)
			{
				m.OnPropertiesUpdated -= SetVisibilityDirty;
				m.OnGeometryUpdatedRef -= RefreshBoundingBox;
			}
		}

		/// <summary>
		/// Objects removed from the layer hand their visualizers back to the pool.
		/// </summary>
		private void ReturnVisualizers(IEnumerable<MapObject> mapObjects)
		{
			foreach (var m in mapObjects)
			{
				_currentlyVisibleObjects.Remove(m);
				if (!_activeVisualizers.TryGetValue(m, out var visualizer)) continue;
				_activeVisualizers.Remove(m);
				_returnVisualizer(visualizer);
			}
		}

		private void Add(MapObject mapObject)
		{
			_quadTree.Add(mapObject, GetBounds(mapObject));
		}

		public IEnumerable<MapObject> GetVisibleInArea(Rect area, bool isSelection = false)
		{
			// Returns null before Init because the tree is missing. A selection query uses the
			// cluster-aware filter, and any other query uses CanGetVisualizer.
			if (!isSelection) return _quadTree?.GetInArea(area).Where(x => x.CanGetVisualizer);
			return _quadTree?.GetInArea(area).Where(x => x.CanGetVisualizerByClusters);
		}

		private void SetVisibilityDirtyDelayed()
		{
			if (_isDestroyed) return;
			// The timer is keyed by the layer's ContentId, so each layer gets its own key.
			InputHandler.Instance.CallTimerId($"{_layer.ContentId}_MapObjectLayerRenderer_visibility-delay", 0.5f, SetVisibilityDirty);
		}

		private void SetVisibilityDirty()
		{
			if (_isDestroyed) return;
			// No update is queued while the camera is in the Wellbore view.
			if (CamMan.CurrentViewType != ViewType.Wellbore)
				InputHandler.Instance.CallNextFrameId($"{_layer.ContentId}_MapObjectLayerRenderer", UpdateVisibility);
		}

		[UsedImplicitly]
		private void OnEnable()
		{
			if (IsInitialized)
			{
				SetVisibilityDirty();
			}
		}

		[UsedImplicitly]
		private void OnDisable()
		{
			StopAllCoroutines();
			// While the application is quitting this is skipped. Otherwise the next frame runs an
			// update with an empty visible set.
			if (!_isQuitting) InputHandler.Instance.CallNextFrame(
				() => UpdateVisibleObjects(MapObject.EmptyCollection));
		}

		[UsedImplicitly]
		private void OnApplicationQuit()
		{
			_isQuitting = true;
		}

		private Rect VisibleArea()
		{
			return CamMan.MapCamera.GetCameraRect();
		}

		private void UpdateVisibility()
		{
			if (_isDestroyed)
			{
				Debug.LogError("Trying to update visibility while layer is destroyed");
				return;
			}
			if (this.gameObject != null && this.gameObject.activeSelf)
				UpdateVisibleObjects(GetVisibleInArea(VisibleArea()));
		}

		private void UpdateVisibleObjects(IEnumerable<MapObject> visibleMapObjects)
		{
			if (_isDestroyed) return;
			try
			{
				// A new request cancels the running pass. _currentlyVisibleObjects is only
				// replaced at the end of a finished pass, so an interrupted pass leaves it
				// unchanged for the next one.
				if (_visibilityCoroutine != null)
				{
					StopCoroutine(_visibilityCoroutine);
				}

				_visibilityCoroutine = StartCoroutine(UpdateVisibleObjectsCoroutine(visibleMapObjects));
			}
			catch (Exception ex)
			{
				Console.WriteLine("Coroutine failed: " + ex);
				throw;
			}
		}

		/// <summary>
		/// Both passes handle 500 entries per frame. For example, 1200 visualizers take three
		/// frames in the first loop: 0–499, 500–999 and 1000–1199.
		/// </summary>
		private IEnumerator UpdateVisibleObjectsCoroutine(IEnumerable<MapObject> visibleMapObjects)
		{
			var _newVisibleObjects = new HashSet<MapObject>(visibleMapObjects);
			// A list snapshot is taken because a Dictionary cannot be changed while it is being
			// enumerated, and ReturnVisualizers or the second pass may change it between frames.
			var _activeVisualizersList = _activeVisualizers.ToList();
			if (this.gameObject == null || !this.gameObject.activeInHierarchy) yield break;
			{
				
				const int batchSize = 500;
				
				for (var i = 0; i < _activeVisualizersList.Count; i += batchSize)
				{
					for (var j = i; j < i + batchSize && j < _activeVisualizersList.Count; j++)
					{
						var kvp = _activeVisualizersList[j];
						// For objects that dropped out of the query result, the layer follows
						// CanGetVisualizer alone, and their label is refreshed.
						if (!_newVisibleObjects.Contains(kvp.Key))
						{
							if (!kvp.Key.CanGetVisualizer) HideVisualizer(kvp.Value);
							else ShowVisualizer(kvp.Value);
							
							kvp.Value.RefreshLabel();
						}
					}

					yield return null; // Wait for the next frame
				}
				
				var newVisibleObjectsList = _newVisibleObjects.ToList();
				for (var i = 0; i < newVisibleObjectsList.Count; i += batchSize)
				{
					for (var j = i; j < i + batchSize && j < newVisibleObjectsList.Count; j++)
					{
						var m = newVisibleObjectsList[j];
						// Only objects not visible in the last finished pass are touched. A
						// visualizer is created and registered the first time an object needs one.
						if (!_currentlyVisibleObjects.Contains(m))
						{
							if (!_activeVisualizers.TryGetValue(m, out var visualizer))
							{
								visualizer = _getVisualizer(m);
								visualizer.Init(m);
								_activeVisualizers[m] = visualizer;
							}
							if (visualizer.MapObject.CanGetVisualizer) ShowVisualizer(visualizer);
							else HideVisualizer(visualizer);

							visualizer.RefreshLabel();
						}
					}

					yield return null; // Wait for the next frame
				}
				
				_currentlyVisibleObjects.Clear();
				_currentlyVisibleObjects.UnionWith(_newVisibleObjects);
			}
		}

		private void ShowVisualizer(MapObjectVisualizer visualizer)
		{
			if (visualizer.gameObject.layer != _visibleLayerIndex)
				SetLayerRecursively(visualizer.gameObject, _visibleLayerIndex);
		}

		private void HideVisualizer(MapObjectVisualizer visualizer)
		{
			if (visualizer.gameObject.layer != _hiddenLayerIndex)
				SetLayerRecursively(visualizer.gameObject, _hiddenLayerIndex);
		}
		
		/// <summary>
		/// Sets the layer on the object and on every descendant, depth first.
		/// </summary>
		private void SetLayerRecursively(GameObject gameObject, int layer)
		{
			gameObject.layer = layer;
			foreach (Transform t in gameObject.transform)
			{
				SetLayerRecursively(t.gameObject, layer);
			}
		}

		[UsedImplicitly]
		private void OnDestroy()
		{
			StopAllCoroutines();
			_isDestroyed = true;
			
			// During application quit the unsubscriptions are skipped, because _isQuitting is a
			// static flag shared by all instances.
			if (_isQuitting) return;
			CamMan.OnCameraChangedLight -= SetVisibilityDirty;
			CamMan.CurrentViewType.OnValueChanged -= SetVisibilityDirtyDelayed;
			if (_layer != null)
			{
				_layer.OnMapObjectsAdded -= AddRange;
				_layer.OnMapObjectsRemoved -= RemoveRange;
				_layer.OnMapObjectsRemoved -= ReturnVisualizers;
				_layer.IsVisible.OnValueChanged -= SetVisibilityDirtyDelayed;
				_layer.OnActiveMapObjectsChanged -= SetVisibilityDirty;
				_layer.Settings.WatchableUseClusters.OnValueChanged -= SetVisibilityDirty;
				if (_layer.DataType.GeoType() == Shared.Models.GeoJson.GeoType.Point)
					ClusterRenderer.OnScatterChanges -= SetVisibilityDirty;
			}
		}
	}
}
