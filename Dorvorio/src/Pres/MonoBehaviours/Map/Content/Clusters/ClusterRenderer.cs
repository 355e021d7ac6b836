/*
 * Rebuilds point clusters whenever the camera, the view type, any layer's cluster settings or the
 * set of loaded map objects change; each change hands RefreshClusters to
 * InputHandler.CallNextFrameId under this class's name rather than refreshing at once. A refresh
 * hides the previous cluster markers and, in map view only, groups the visible, active points of
 * cluster-using layers by layer and screen grid cell. It also marks the members of gathered
 * clusters in _clusteredObjects. Each point gets one ClusterVisibility, created on first sight and
 * reused, whose test reads that set and so follows the latest refresh. Scattered state is
 * remembered by cluster key across refreshes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Filters;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.GeoJson;
using JetBrains.Annotations;
using Mapbox.Unity.Utilities;
using Mapbox.Utils;
using PrimitiveUI;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Map.Content.Clusters
{
    /// <summary>
    /// Groups the points of layers that use clusters: points of one layer lying in the same grid
    /// cell on screen are drawn as one cluster marker and hidden themselves, unless the cluster
    /// is scattered. Every point map object gets its cluster visibility from here.
    /// </summary>
    public class ClusterRenderer : MonoBehaviour
    {
        /// <summary>Side of a grid cell in screen pixels.</summary>
        private const float CellPixels = 60f;
        /// <summary>
        /// A cell holding a single point leaves it drawn as an ordinary point.
        /// </summary>
        private const int MinClusterSize = 2;

        /// <summary>
        /// Getter-only with an initializer and never set, so it is always true.
        /// </summary>
        public static bool ClustersOn { get; } = true;

        /// <summary>The clusters were regrouped: a cluster scattered or gathered again, or the points moved between them.</summary>
        public static Action OnScatterChanges;

        [SerializeField] private ClusterVisualizer _visualizerPrefab;
        [SerializeField] private PrimitiveCanvas _clusterCanvas;

        private readonly List<ClusterElement> _clusters = new List<ClusterElement>();
        private readonly HashSet<MapObject> _clusteredObjects = new HashSet<MapObject>();
        /// <summary>
        /// Keys of clusters the user scattered; they outlive refreshes but only match while the
        /// same layer and cell are produced again.
        /// </summary>
        private readonly HashSet<string> _scatteredClusters = new HashSet<string>();
        private readonly Dictionary<MapObject, ClusterVisibility> _visibilities = new Dictionary<MapObject, ClusterVisibility>();

        public ClusterRenderer Init()
        {
            ClusterElement.InitReferences(_visualizerPrefab, transform);
            ClusterVisualizer.InitReferences(_clusterCanvas, UiManager.Instance.Canvases.MainCanvas.ClusterController);

            CameraManager.Instance.OnCameraChangedLight += DirtyClusters;
            CameraManager.Instance.CurrentViewType.OnValueChanged += DirtyClusters;
            EditableSubLayerSettings.OnAnyClusterChange += DirtyClusters;
            ContentManager.Instance.AllLoadedMapObjects.OnValueChanged += DirtyClusters;
            DirtyClusters();
            return this;
        }

        /// <summary>The hidden points of gathered clusters inside the world rect (x, z).</summary>
        public IEnumerable<MapObject> GetLeafMapObject(Rect bounds)
        {
            return _clusteredObjects.Where(m => bounds.Contains(m.BoundingBox.CenterWorld.ToVector2xz()));
        }

        /// <summary>The hidden points of gathered clusters within the radius of the geo position.</summary>
        public IEnumerable<MapObject> GetLeafForRadius(Vector2d latLongCoord, double radius)
        {
            return _clusteredObjects.Where(m => m.IntersectsGeoRadius(latLongCoord, radius));
        }

        private void DirtyClusters()
        {
            InputHandler.Instance.CallNextFrameId(nameof(ClusterRenderer), RefreshClusters);
        }

        private void RefreshClusters()
        {
            foreach (var cluster in _clusters)
                cluster.IsVisible = false;
            _clusters.Clear();
            _clusteredObjects.Clear();

            var points = ContentManager.Instance.AllLoadedMapObjects
                .Select(m => m.Reference)
                .Where(m => m != null && m.GeoType == GeoType.Point && m.Layer != null)
                .ToArray();

            // Outside map view no group is formed, so _clusteredObjects stays empty and every
            // point is shown.
            if (CameraManager.Instance.CurrentViewType.Value == ViewType.Map)
            {
                var camera = CameraManager.Instance.MapCamera.Camera;
                // An orthographic camera's orthographicSize is half the visible height in world
                // units, so 2 * size / Screen.height gives world units per pixel. With size 500
                // and a 1000 pixel screen, a cell spans 60 world units. Cells therefore shrink as
                // the camera zooms in, which changes the keys.
                var cellSize = CellPixels * 2 * camera.orthographicSize / Mathf.Max(1, Screen.height);

                var groups = points
                    .Where(m => m.Layer.Settings.UseClusters && m.Layer.IsVisible && m.IsActive)
                    .GroupBy(m =>
                    {
                        var position = m.BoundingBox.CenterWorld;
                        // With 60-unit cells, a point at x 130, z -10 falls in cells 2 and -1,
                        // giving the layer's ContentId followed by :2:-1; the ContentId keeps
                        // different layers from merging.
                        return $"{m.Layer.ContentId}:{Mathf.FloorToInt(position.x / cellSize)}:{Mathf.FloorToInt(position.z / cellSize)}";
                    })
                    .Where(g => g.Count() >= MinClusterSize);

                foreach (var group in groups)
                    AddCluster(group.Key, group.ToArray());
            }

            foreach (var point in points)
            {
                if (_visibilities.TryGetValue(point, out var visibility))
                {
                    visibility.RefreshVisible();
                    continue;
                }

                var mapObject = point;
                visibility = new ClusterVisibility(() => !_clusteredObjects.Contains(mapObject));
                _visibilities.Add(point, visibility);
                point.SetClusterVisibility(visibility);
            }

            // The point layers draw the points that a regrouping freed or gathered.
            OnScatterChanges?.Invoke();
        }

        private void AddCluster(string key, MapObject[] members)
        {
            // A new cluster whose key was scattered before starts scattered again.
            var isScattered = new BoolWatchable(_scatteredClusters.Contains(key));
            var bounds = members.Select(m => m.BoundingBox.BoundsWorld).Combine();
            var children = members
                .Select(m => new ClusterObjectItem(null, m.NameRef, m.Sprite, m, m.BoundingBox.BoundsWorld, 1))
                .ToArray();

            // The label is the member count and the first member's layer name, such as 5 followed
            // by that name; all members share the layer because it is part of the key.
            var cluster = new ClusterElement($"{members.Length} {members[0].Layer.Name}", bounds, () => children,
                () => ToggleScattered(key, isScattered), isScattered);
            _clusters.Add(cluster);

            // A scattered cluster still gets its marker, but its members stay drawn as points and
            // are left out of the leaf queries.
            if (!isScattered)
            {
                foreach (var member in members)
                    _clusteredObjects.Add(member);
            }

            cluster.IsVisible = true;
        }

        private void ToggleScattered(string key, BoolWatchable isScattered)
        {
            // Remove returns false when the key was absent, so one call flips the stored state.
            if (!_scatteredClusters.Remove(key))
                _scatteredClusters.Add(key);

            isScattered.Value = _scatteredClusters.Contains(key);
            DirtyClusters();
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            EditableSubLayerSettings.OnAnyClusterChange -= DirtyClusters;
            // _visibilities keeps an entry for every point seen since Init, so all of them are
            // disposed here.
            foreach (var visibility in _visibilities.Values)
                visibility.Dispose();
        }
    }
}
