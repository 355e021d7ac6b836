/*
 * Fetches the drawing data of a data source's sub-layers from the cloud and hands the features on,
 * tagged with their layer. LoadData picks the layers to load, subscribes to each layer's
 * OnDataAdded so that ids added later are fetched too, and sends the first requests through
 * LoadIds. Each answer goes to OnGotBatch. Counters shared by these methods track open requests
 * and progress. UnloadAll raises a generation number, so that answers to requests sent before it
 * are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Watchables;
using Dorvorio.Models.API.Content;
using Dorvorio.Shared.Models.Internal.DataManagement;
using GeoJSON.Net.Feature;
using Newtonsoft.Json;
using UnityEngine;

namespace Dorvorio.IO.DataSources
{
    /// <summary>
    /// Loads the drawing data of a data source's sub-layers from the cloud in batches of ids, and
    /// keeps loaded layers in step when ids are added to them later.
    /// </summary>
    public class DataSourceLoader : IDataSourceLoader
    {
        /// <summary>
        /// Ids per request for layers that are not surfaces; for example, 450 ids go out as
        /// requests of 200, 200 and 50.
        /// </summary>
        private const int BatchSize = 200;

        public IEditableDataSource DataSource { get; }
        public IEnumerable<IEditableSublayer> LoadedLayers => _loadedLayers;
        /// <summary>
        /// This is the source's own State watchable, so setting Loading changes DataSource.State.
        /// </summary>
        public SWatchable<ContentLoadingState> Loading => DataSource.State;
        public Action<IEnumerable<Feature>, IEditableSublayer> OnDataAdded { get; set; }
        public Action<LoadingProgress> OnLoadProgress { get; set; }

        private readonly List<IEditableSublayer> _loadedLayers = new List<IEditableSublayer>();
        /// <summary>
        /// Keeps the exact delegate added to each layer, so UnloadAll can remove that same
        /// delegate.
        /// </summary>
        private readonly Dictionary<IEditableSublayer, Action<IEnumerable<Guid>>> _onLayerDataAdded =
            new Dictionary<IEditableSublayer, Action<IEnumerable<Guid>>>();
        /// <summary>
        /// Requests sent and not yet answered; the source and its layers become Loaded only when
        /// this drops back to zero.
        /// </summary>
        private int _pendingRequests;
        /// <summary>
        /// Each request captures this value; UnloadAll increments it so that answers to older
        /// requests are skipped.
        /// </summary>
        private int _generation;
        private int _totalCount;
        private int _currentCount;

        public DataSourceLoader(IEditableDataSource dataSource)
        {
            DataSource = dataSource;
        }

        /// <summary>
        /// The source is built before its loader, so the action runs at once.
        /// </summary>
        public void CallOnSourceInitialized(Action action)
        {
            action?.Invoke();
        }

        /// <summary>
        /// Layers already loading or loaded are skipped, and so are empty ones, which stay NotLoaded
        /// (SubLayer.CanLoad) until an import loads them. The source is Loaded once every batch has
        /// answered, failed ones included.
        /// </summary>
        public void LoadData(IEnumerable<IEditableSublayer> layers)
        {
            // A layer qualifies only if its state is NotLoaded or NotInitialized, it is not
            // already tracked, and it has at least one id.
            var toLoad = layers.Where(l => l.State.Value <= LoadingState.NotLoaded && !_loadedLayers.Contains(l) && l.LayerContent.Count > 0).ToList();
            if (toLoad.Count == 0)
            {
                // With nothing new to fetch and no request open, the source is reported Loaded
                // right away.
                if (_pendingRequests == 0) Loading.Value = ContentLoadingState.Loaded;
                return;
            }

            Loading.Value = ContentLoadingState.Queued;
            foreach (var layer in toLoad)
            {
                _loadedLayers.Add(layer);
                // Ids added to the layer later go through the same fetch path and join the running
                // progress totals.
                Action<IEnumerable<Guid>> onDataAdded = added => LoadIds(layer, added);
                _onLayerDataAdded[layer] = onDataAdded;
                layer.OnDataAdded += onDataAdded;
                layer.State.Value = LoadingState.Loading;
                LoadIds(layer, layer.LayerContent.ToList());
            }

            if (_pendingRequests == 0) Loading.Value = ContentLoadingState.Loaded;
        }

        private void LoadIds(IEditableSublayer layer, IEnumerable<Guid> ids)
        {
            // Ids for a layer that is no longer tracked are not fetched.
            if (!_loadedLayers.Contains(layer)) return;

            var idList = ids.ToList();
            // A surface is fetched one at a time through the surface manager, which registers it
            // with its images before its map object is built from the same answer.
            var surfaces = layer.DataTypeInfo.Type == DataType.Surface;
            var batchSize = surfaces ? 1 : BatchSize;
            Loading.Value = ContentLoadingState.Loading;
            // The total grows with every call, so ids added while a load is running extend the
            // same progress count.
            _totalCount += idList.Count;
            for (var i = 0; i < idList.Count; i += batchSize)
            {
                var batch = idList.Skip(i).Take(batchSize).ToList();
                _pendingRequests++;
                // Each loop pass captures its own batch and generation, so a late answer is
                // matched against the value in force when its request was sent.
                var generation = _generation;
                void OnBatch(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse res)
                {
                    if (generation == _generation) OnGotBatch(layer, batch.Count, res);
                }

                if (surfaces) DataManagerFactory.GetSurfaceManager().GetSurfaceRawFromCloud(batch[0], OnBatch);
                else SessionManager.Instance.WebClient.GetListCosmosItems(batch, OnBatch);
            }
        }

        private void OnGotBatch(IEditableSublayer layer, int count, BestHTTP.HTTPResponse res)
        {
            _pendingRequests--;
            // Failed batches count as done too, so progress can reach the total.
            _currentCount += count;

            // An answer for a layer that is no longer tracked still counts toward progress, but
            // its data is dropped.
            if (_loadedLayers.Contains(layer))
            {
                if (res.IsNonNullAndSuccess())
                {
                    try
                    {
                        var model = JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(res.DataAsText);
                        // The answer's result holds the feature array as JSON, which is read in a
                        // second pass.
                        var features = JsonConvert.DeserializeObject<Feature[]>(model.result.ToString());
                        if (features != null && features.Length > 0) OnDataAdded?.Invoke(features, layer);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"DataSourceLoader: failed reading data of layer {layer.Name}\n{e}");
                    }
                }
                else
                {
                    Debug.LogError($"DataSourceLoader: failed loading data of layer {layer.Name}. " + res.FormatMessage());
                }
            }

            OnLoadProgress?.Invoke(new LoadingProgress(_totalCount, _currentCount));
            if (_pendingRequests > 0) return;

            // Only when the last open request answers do the layers still Loading become Loaded,
            // all at once, including layers whose batches failed.
            foreach (var loaded in _loadedLayers.Where(l => l.State.Value == LoadingState.Loading))
            {
                loaded.State.Value = LoadingState.Loaded;
            }

            // The counts are reset so that the next load reports progress from zero.
            _totalCount = 0;
            _currentCount = 0;
            Loading.Value = ContentLoadingState.Loaded;
        }

        /// <summary>
        /// Answers still on their way are dropped.
        /// </summary>
        public void UnloadAll()
        {
            foreach (var layer in _loadedLayers)
            {
                // Unsubscribing stops ids added later from starting new requests.
                if (_onLayerDataAdded.TryGetValue(layer, out var onDataAdded)) layer.OnDataAdded -= onDataAdded;
                // Layers that are loading or loaded go back to NotLoaded; a NotInitialized
                // (disposed) layer keeps its state.
                if (layer.State.Value > LoadingState.NotLoaded) layer.State.Value = LoadingState.NotLoaded;
            }

            _loadedLayers.Clear();
            _onLayerDataAdded.Clear();
            _generation++;
            _pendingRequests = 0;
            _totalCount = 0;
            _currentCount = 0;
            Loading.Value = ContentLoadingState.Unloaded;
        }
    }
}
