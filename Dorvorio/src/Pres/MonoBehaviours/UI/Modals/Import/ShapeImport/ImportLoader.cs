/*
 * Uploads a set of GeoJSON features into an editable sublayer in small batches. The constructor
 * reads each feature as a prospect, application area or surface, according to the layer's data
 * type. It wraps each one in a FeatureImportLoader whose create action hands it to the matching
 * manager, then starts the first batch. Each manager callback removes the loader from the current
 * batch and marks it finished. The resulting IsLoading change refreshes progress and starts the
 * next batch once the current one is empty. When every feature has finished, the ids of the
 * successful ones are added to the sublayer and the layer is drawn.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Managers;
using Dorvorio.IO.DataSources;
using Dorvorio.IO.NPD.Prospects;
using Dorvorio.Shared.Models.NPD.Applications;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.Surfaces;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.NPD.Prospect;
using Dorvorio.Shared.Models.Surfaces;
using Dorvorio.Core.Watchables;
using GeoJSON.Net.Feature;
using Newtonsoft.Json;
using UnityEngine;
using ApplicationAreaIoJsonNet = Dorvorio.IO.NPD.Applications.ApplicationAreaIoJsonNet;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Import.ShapeImport
{
    public class ImportLoader : IDisposable
    {
        public readonly IEditableDataSource TargetDataSource;
        public readonly IEditableSublayer TargetLayer;
        /// <summary>
        /// Holds one loader per input feature, in input order. Progress and status messages are
        /// computed from this array.
        /// </summary>
        public readonly FeatureImportLoader[] Features;
        public readonly BoolWatchable AllFinished = new BoolWatchable();
        public readonly SWatchable<LoadingProgress> LoadingProgress = new SWatchable<LoadingProgress>();
        
        private const int BatchSize = 5;
        /// <summary>
        /// Loaders whose upload is in flight. FeatureFinished removes them one by one, and the list
        /// is cleared at the start of each batch.
        /// </summary>
        private readonly List<FeatureImportLoader> _loadingBatch = new List<FeatureImportLoader>();
        
        public DataType DataType => TargetLayer.DataTypeInfo.Type;
        
        public ImportLoader(IEditableSublayer targetLayer, Feature[] data)
        {
            TargetDataSource = targetLayer.Parent;
            TargetLayer = targetLayer;
            
            var prospectIo = new NpdProspectIoJsonNet();
            var prospMan = DataManagerFactory.GetProspectManager();
            var applicationIo = new ApplicationAreaIoJsonNet();
            var applMan = DataManagerFactory.GetApplicationManager();
            var surfaceIo = new SurfaceIoJson();
            var surfaceManager = DataManagerFactory.GetSurfaceManager();
            
            Features = new FeatureImportLoader[data.Length];
            for (var i = 0; i < data.Length; i++)
            {
                var feature = data[i];
                
                // Each feature is serialised back to JSON text so that the type-specific IO
                // readers can parse it.
                string featureString = JsonConvert.SerializeObject(feature);
                
                // Declared inside the loop, so each create lambda captures its own loader and
                // reports completion for the right feature.
                FeatureImportLoader importLoader;
                switch (DataType)
                {
                    case DataType.Prospect:
                        var prospect = prospectIo.LoadFromText(featureString);
                        importLoader = new FeatureImportLoader(DataType, prospect.Name, prospect.ContentId);
                        importLoader.AssignCreateAction(() =>
                        {
                            prospMan.AddProspect(prospect,
                                (ff, s) => FeatureFinished(importLoader, s)
                            );
                        });
                        break;
                    
                    case DataType.ApplicationArea:
                        var application = applicationIo.LoadFromText(featureString);
                        importLoader = new FeatureImportLoader(DataType, application.Name, application.ContentId);
                        importLoader.AssignCreateAction(() =>
                        {
                            applMan.AddApplication(application,
                                (ff, s) => FeatureFinished(importLoader, s)
                            );
                        });
                        break;
                    
                    case DataType.Surface:
                        var surface = surfaceIo.LoadFromText(featureString);
                        importLoader = new FeatureImportLoader(DataType, surface.Name, surface.ContentId);
                        importLoader.AssignCreateAction(() =>
                        {
                            surfaceManager.AddSurface(surface,
                                (ff, s) => FeatureFinished(importLoader, s)
                            );
                        });
                        break;
                    
                    default:
                        // Any layer data type other than the three above stops construction with
                        // NotSupportedException.
                        throw new NotSupportedException(DataType.ToString());
                }
                
                Features[i] = importLoader;
                
                // Subscribed after the loader's constructor has set IsLoading to true, so only the
                // later change made by OnFinished triggers RefreshLoading.
                importLoader.IsLoading.OnValueChanged += RefreshLoading;
            }
            
            AllFinished.OnChanged += CheckLoading;
            // From here on, progress is driven by manager callbacks. The first batch starts before
            // the constructor returns.
            StartUploadQueue();
        }

        private void FeatureFinished(FeatureImportLoader loader, bool success)
        {
            // The loader is removed before OnFinished so that, when OnFinished flips IsLoading and
            // RefreshLoading runs, the batch no longer counts it and can be seen as empty.
            _loadingBatch.Remove(loader);
            loader.OnFinished(success);
        }
        
        private void StartUploadQueue()
        {
            LoadNextBatch();
        }

        private void LoadNextBatch()
        {
            _loadingBatch.Clear();
            
            // Only unfinished features are picked, so features that are already done are not
            // started again.
            var nextFeatures = Features.Where(f => !f.Finished).ToArray();
            var loadedItems = 0;
            
            foreach (var feature in nextFeatures)
            {
                // The count is tested before each start, so with BatchSize 5 the loop stops after
                // starting six features.
                if (loadedItems > BatchSize)
                {
                    break;
                }
                
                _loadingBatch.Add(feature);
                feature.Create();
                loadedItems++;
            }

            Debug.Log($"LoadNextBatch: {loadedItems} new uploads");
        }

        private void RefreshLoading()
        {
            // For example, 12 features of which 4 have finished give LoadingProgress(12, 4).
            LoadingProgress.Value = new LoadingProgress(Features.Length, Features.Count(f => f.Finished));
            AllFinished.Value = Features.All(f => f.Finished);

            // The next batch starts only when nothing from the current batch is still in flight
            // and some feature is still unfinished.
            if (AllFinished == false && _loadingBatch.HasContent() == false)
                LoadNextBatch();
        }
        
        /// <summary>
        /// Runs on every AllFinished change and does nothing unless the new value is true.
        /// </summary>
        [SuppressMessage("ReSharper", "SuspiciousTypeConversion.Global")]
        private void CheckLoading(bool finished)
        {
            if (finished == false)
                return;

            // The ids are selected lazily, so they are read when AddDataToSubLayer enumerates
            // them.
            var successful = Features.Where(f => f.FinishedSuccessfully)
                .Select(f => f.Id);
            
            TargetDataSource.AddDataToSubLayer(TargetLayer, successful, true);
            LoadSuccessfulData();
        }
        
        public void LoadSuccessfulData()
        {
            // Draws only while the sublayer is still not loaded.
            if (TargetLayer != null && TargetLayer.State.Value == LoadingState.NotLoaded)
                TargetDataSource.LoadAndDrawData(new[] { TargetLayer });
        }

        /// <summary>
        /// Picks one of three messages: all succeeded, all failed, or mixed. With three features
        /// where two succeeded and one failed, neither All check holds, so the mixed message lists
        /// Success: 2 and Failed: 1. The single-feature messages name that feature.
        /// </summary>
        public string GetStatusMessage()
        {
            var status = "";
            bool allSuccessful = Features.All(f => f.FinishedSuccessfully);
            bool allFailed = Features.All(f => f.Failed);
            int count = Features.Length;
            bool multiple = count > 1;
            var featureString = DataType.Name(false, count);

            if (allSuccessful)
            {
                status = multiple
                    ? $"Successfully uploaded {count} {featureString}"
                    : $"Successfully uploaded {featureString}: " + Features[0].Name;
            }
            else if (allFailed)
            {
                status = multiple
                    ? $"Failed uploading all {count} {featureString}"
                    : $"Failed uploading {featureString}: " + Features[0].Name;
            }
            else
            {
                status = "Upload finished with mixed results.\n" +
                         $"Success: {Features.Count(f => f.FinishedSuccessfully)}\n" +
                         $"Failed: {Features.Count(f => f.Failed)}";
            }

            return status;
        }

        public void Dispose()
        {
            AllFinished.RemoveAllListeners();

            // Disposing each feature loader also drops RefreshLoading from its IsLoading
            // watchable, because that Dispose removes all listeners.
            foreach (var feature in Features)
            {
                feature.Dispose();
            }
        }
    }
}
