/*
 * Ties one map cluster to a pooled ClusterVisualizer, borrowing one only while the cluster is
 * shown and handing it back when hidden. InitReferences must run before the first visualizer is
 * created, because the lazily built pool instantiates copies of the stored prefab under the stored
 * container. Setting IsVisible goes through SetIsActive, which is where a visualizer is actually
 * fetched or returned.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Utils;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Dorvorio.Pres.MonoBehaviours.Map.Content.Clusters
{
    public class ClusterElement : IDisposable
    {
        private static ClusterVisualizer _visualizerPrefab;
        private static Transform _visualizerContainer;
        private static Pool<ClusterVisualizer> _visualizerPool;

        private bool _isVisible;
        public readonly BoolWatchable IsScattered;
        public readonly string Name;
        public readonly Rect Bounds;
        public readonly Action ToggleScattered;
        public readonly Func<IEnumerable<ClusterObjectItem>> GetChildren;

        private ClusterVisualizer _visualizer;
        /// <summary>
        /// The pool is built on first use. Its get callback does nothing and its release callback
        /// only deactivates the object, so SetIsActive activates a fetched visualizer itself after
        /// binding it.
        /// </summary>
        private static Pool<ClusterVisualizer> VisualizerPool => _visualizerPool ??= new Pool<ClusterVisualizer>(NewVis, vis => { }, vis => { vis.gameObject.SetActive(false); });

        private static ClusterVisualizer NewVis()
        {
            var vis = Object.Instantiate(_visualizerPrefab, _visualizerContainer).Init();
            vis.gameObject.name = "Cluster";
            return vis;
        }

        public static void InitReferences(ClusterVisualizer visualizerPrefab, Transform container)
        {
            _visualizerPrefab = visualizerPrefab;
            _visualizerContainer = container;
        }

        public bool IsVisible
        {
            get => this._isVisible;
            set
            {
                // Repeated sets with the same value return early, so the pool is touched only on a
                // real change.
                if (this._isVisible == value) return;
                this._isVisible = value;

                SetIsActive(value);
            }
        }
        public Vector3 WorldPosition => Bounds.center.ToVector3x0y();

        public ClusterElement(string clusterName, Rect bounds, Func<IEnumerable<ClusterObjectItem>> getChildren, Action toggleScattered, BoolWatchable isScattered)
        {
            this.Name = clusterName;
            this.Bounds = bounds;
            this.GetChildren = getChildren;
            this.ToggleScattered = toggleScattered;
            this.IsScattered = isScattered;
        }

        private bool _isActive = false;

        private void SetIsActive(bool value)
        {
            if (value == _isActive) return;
            _isActive = value;
            // A visualizer is fetched only when turning active without one held. Turning inactive
            // returns it to the pool and clears the field, so the next activation fetches a fresh
            // one.
            if (_isActive && !_visualizer)
            {
                _visualizer = VisualizerPool.Get();
                _visualizer.SetVisualizer(this, GetChildren);
                _visualizer.gameObject.SetActive(true);
            }
            else if (_visualizer)
            {
                VisualizerPool.Return(_visualizer);
                _visualizer = null;
            }
        }


        public void Dispose()
        {
            VisualizerPool.Return(_visualizer);
            // Clearing the field stops this element from referring to a visualizer the pool may
            // hand to another cluster.
            _visualizer = null;
        }
    }
}
