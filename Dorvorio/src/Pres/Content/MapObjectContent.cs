/*
 * Turns GeoJSON features into map objects for one content entry. CreateOrUpdate either refreshes
 * an existing object found by id on the main layer or queues the feature in a reused list. It then
 * builds the queued features into the sublayer whose ContentId matches the editable layer and
 * registers the features with the search manager. CreateObjects drives a lazy construction
 * sequence that picks a MapObject type from each feature's DataType property, so one bad feature
 * is logged and skipped instead of stopping the batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Search;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models;
using Dorvorio.Shared.Models.Internal.DataManagement;
using GeoJSON.Net.Feature;
using UnityEngine;
using SubLayer = Dorvorio.Pres.Layers.SubLayer;

namespace Dorvorio.Pres.Content
{
    public class MapObjectContent : AbstractContent
    {
        public MapObjectContent(string name, Dorvorio.IO.DataSources.IDataSourceLoader dataSourceLoader) : base(name, dataSourceLoader)
        {
        }

        private readonly List<Feature> _createOrUpdateCache = new List<Feature>();


        /// <summary>
        /// Supplies a MapObjectMainLayer, the type that TrySelect casts Layer to.
        /// </summary>
        protected override MainLayer LayerConstructor()
        {
            return new MapObjectMainLayer(MainLayerSettings, this);
        }

        protected virtual bool TrySelect(Feature feature, out MapObject mapObject)
        {
            // Looks the object up by the id derived from the feature; when none is found it
            // returns false, and the caller then queues the feature for creation.
            mapObject = (Layer as MapObjectMainLayer).FindById(Id(feature));
            return mapObject != null;
        }

        /// <summary>
        /// Creates/updates what is needed in the content pipeline.
        ///
        /// Skips cost of modifying feature objects in the datasource then triggering an updated datasource.
        /// </summary>
        public override void CreateOrUpdate(IEnumerable<Feature> features, IEditableSublayer layer, bool checkForUpdate)
        {
            try
            {
                // Reuses the sequence when it is already an array, so it is enumerated only once
                // even though it is read again for search.
                var featureArray = features as Feature[] ?? features.ToArray();
                if (featureArray.Length == 0)
                {
                    return;
                }

                foreach (var feature in featureArray)
                {
                    // With checkForUpdate false every feature is created. With it true, three
                    // features of which one already exists give one SetProperties call and two
                    // creations.
                    if (checkForUpdate &&
                        TrySelect(feature, out var mapObject)
                    )
                    {
                        mapObject.SetProperties(feature);
                    }
                    else
                    {
                        // The cache field is reused between calls; it is cleared after a create
                        // and also when an exception stops the call.
                        _createOrUpdateCache.Add(feature);
                    }
                }

                if (_createOrUpdateCache.Count > 0)
                {
                    // First throws when no child layer has the matching ContentId; the catch below
                    // logs that and empties the cache.
                    var subLayer = Layer.ChildLayers.First(l => l.ContentId == layer.ContentId);
                    CreateObjects(_createOrUpdateCache, subLayer);
                    // Passes every feature of the call, including those that were only updated,
                    // together with the layer's data type.
                    SearchManager.GetManager().AddToSearch(featureArray, layer.DataTypeInfo.Type);
                    _createOrUpdateCache.Clear();
                }
            }
            catch (Exception e)
            {
                // Only the exception message is logged here, not the stack trace.
                PlatformSpecificCodeSwitcher.Log("Stopped during CreateOrUpdate with message: " + e.Message + ".");
                _createOrUpdateCache.Clear();
            }
        }

        public void CreateObjects(IEnumerable<GeoJSON.Net.Feature.Feature> features, SubLayer subLayer)
        {
            // step records the last stage reached so the failure log can report it.
            var step = "starting CreateObjects";
            int? mapObjectCount = null;
            try
            {
                if (features != null)
                {
                    // ToArray forces the lazy MapObjectConstruction here, inside the try. Failures
                    // for single features are already caught in that method, and a null sequence
                    // becomes an empty array.
                    var mapObjects = MapObjectConstruction(features, subLayer)?.ToArray() ?? Array.Empty<MapObject>();
                    mapObjectCount = mapObjects.Length;
                    step = "finished mapobject constructors. starting layer assigning";
                    (subLayer as MapObjectSubLayer).AddMapObjects(mapObjects);
                    step = "finished layer-assigning";
                }
                else
                {
                    PlatformSpecificCodeSwitcher.Log(ContentName +  ": " + subLayer.Name + ": CreateMultipleMapObjects: \nFeatures is null.");
                }
            }
            catch (Exception e)
            {
                // If the failure came before counting, features is enumerated again to report how
                // many were skipped. Otherwise the built count is used: 12 built objects report 12
                // skipped when AddMapObjects fails.
                PlatformSpecificCodeSwitcher.Log($"{ContentName}: {subLayer.Name}: CreateMultipleMapObjects failed ({mapObjectCount ?? features?.Count()} mapobjects skipped). Last progression: {step}\n{e.Message}");
            }
        }

        /// <summary>
        /// Iterator: nothing runs until the sequence is enumerated, and each feature is built only
        /// when the next item is requested.
        /// </summary>
        private IEnumerable<MapObject> MapObjectConstruction(IEnumerable<Feature> features, SubLayer subLayer)
        {
            foreach (var feature in features)
            {
                MapObject result;
                try
                {
                    result = this.MapObjectConstructor(feature, subLayer);

                    // A null result is logged but still yielded, so the sequence can hold nulls
                    // for unsupported types.
                    if (result == null)
                    {
                        Debug.Log("Feature failed: " + feature.ToString());
                    }
                }
                catch (Exception e)
                {
                    // A missing "Name" or "ContentId" is logged as empty, so only this feature is
                    // skipped.
                    var name = feature.Properties.TryGetValue("Name", out var nameObject) ? nameObject?.ToString() : null;
                    var id = feature.Properties.TryGetValue("ContentId", out var idObject) ? idObject?.ToString() : null;
                    Debug.LogError($"Failed MapObjectConstructor: {name}: {id}\n{e}");
                    // continue skips the yield, so a feature whose constructor throws produces no
                    // entry at all.
                    continue;
                }

                yield return result;
            }
        }

        private MapObject MapObjectConstructor(Feature feature, SubLayer subLayer)
        {
            // A missing DataType leaves the object null, so null is passed to Parse.
            feature.Properties.TryGetValue("DataType", out var geometryTypeObject);

            DataType dataType = DataTypeExtensions.Parse(geometryTypeObject?.ToString());
            // Each supported DataType maps to one MapObject subclass built from the feature and
            // its sublayer; any value without a case falls through to the error log below and
            // returns null.
            switch (dataType)
            {
                case DataType.NpdStructuralElement:
                    return new StructuralElement(feature, subLayer);
                case DataType.NpdFaultComplex:
                    return new FaultBoundary(feature, subLayer);
                case DataType.NpdPublishedPlayOutline:
                    return new PublishedPlayOutline(feature, subLayer);
                case DataType.NpdProspect:
                    return new Prospect(feature, subLayer);
                case DataType.NpdGeologicalSurface:
                    return new GeologicalSurface(feature, subLayer);
                case DataType.NpdLicence:
                    return new Licence(feature, subLayer);
                case DataType.NpdField:
                    return new Field(feature, subLayer);
                case DataType.NpdDiscovery:
                    return new Discovery(feature, subLayer);
                case DataType.NpdFacility:
                    return new Facility(feature, subLayer);
                case DataType.NpdWellbore:
                    return new Wellbore(feature, subLayer);
                case DataType.NpdPipeline:
                    return new Pipeline(feature, subLayer);
                case DataType.NpdApplication:
                    return new Dorvorio.Pres.MapObjects.Application(feature, subLayer);
                case DataType.NpdCompany:
                    return new Company(feature, subLayer);
                case DataType.NpdBlock:
                    return new Block(feature, subLayer);
                case DataType.NpdQuadrant:
                    return new Quadrant(feature, subLayer);
                case DataType.NpdSubArea:
                    return new SubArea(feature, subLayer);
                case DataType.NpdApaArea:
                    return new ApaArea(feature, subLayer);
                case DataType.PowerLine:
                    return new PowerLine(feature, subLayer);
                case DataType.ConcessionArea:
                    return new ConcessionArea(feature, subLayer);
                case DataType.SurveyArea:
                    return new SurveyArea(feature, subLayer);
                case DataType.StudyArea:
                    return new StudyArea(feature, subLayer);
                case DataType.MineralDeposit:
                    return new FaultBoundary(feature, subLayer);
                case DataType.DeepSeaMineral:
                    return new DeepSeaMineral(feature, subLayer);
                case DataType.Baa:
                    return new Baa(feature, subLayer);
                case DataType.Coral:
                    return new Coral(feature, subLayer);
            }

            Debug.LogError($"MapObjectConstructor: dataType '{dataType}' is not supported");
            return null;
        }

        /// <summary>
        /// Empty: removing content has no effect for this type.
        /// </summary>
        public override void RemoveContent()
        {
        }
    }
}
