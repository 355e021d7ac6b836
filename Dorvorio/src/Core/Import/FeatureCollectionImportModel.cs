/*
 * Wraps an imported GeoJSON feature collection and builds a parallel array of editable per-feature
 * models whose properties are rebuilt for a chosen target data type. The constructor copies each
 * feature's geometry with only its name and content id. SetDataType then sets the target keys and
 * resets each valid feature's properties. MapAttributes copies values from the original features
 * into those keys, matched by index. ApplyMapping turns each feature into a typed object through
 * its JSON reader and copies the mapped values back. GetMappedCollection returns the included,
 * valid results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.GeoJson;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.NPD.Prospect;
using Dorvorio.Shared.Models.Surfaces;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Sirenix.Utilities;
using UnityEngine;

namespace Dorvorio.Core.Import
{
    public class FeatureCollectionImportModel
    {
        public DataType DataType { get; private set; }
        /// <summary>
        /// Original features stay untouched apart from blank keys that MapAttributes adds.
        /// MapAttributes reads source values here by index, so the order must match
        /// RemappedFeatures.
        /// </summary>
        public readonly FeatureCollection ImportedCollection;
        public readonly FeatureImportModel[] RemappedFeatures;
        /// <summary>
        /// Holds the property keys shared by every feature, or null when the collection has no
        /// features.
        /// </summary>
        public readonly string[] ImportKeys;
        /// <summary>
        /// True when at least one feature's key set differs from the keys common to the features
        /// before it, so some keys were left out of ImportKeys.
        /// </summary>
        public readonly bool SkippedKeys;

        public int EntryCount => ImportedCollection.Features.Count;
        public int IncludedEntryCount => RemappedFeatures.Count(f => f.Include);
        /// <summary>
        /// Holds the target keys offered for the current DataType. It stays null until SetDataType
        /// is first called.
        /// </summary>
        public string[] DataTypeKeys { get; private set; }

        private string NameKey => "Name";
        private string ContentIdKey => "ContentId";
        public const string NoMapString = "Don't map";

        public FeatureCollectionImportModel(FeatureCollection originalCollection)
        {
            ImportedCollection = originalCollection;
            (var occurenceCount, bool skippedKeys) = GetCommonAttributeKeys(originalCollection);
            
            ImportKeys = occurenceCount?.ToArray(); ;
            SkippedKeys = skippedKeys;

            RemappedFeatures = new FeatureImportModel[ImportedCollection.Features.Count];
            
            for (var featureIndex = 0; featureIndex < originalCollection.Features.Count; featureIndex++)
            {
                var feature = originalCollection.Features[featureIndex];

                feature.Properties.TryGetValue(NameKey, out var name);
                feature.Properties.TryGetValue("DataType", out var dataType);
                feature.Properties.TryGetValue(ContentIdKey, out var contentId);
                
                // Only Name and ContentId carry over; every other attribute is reached later
                // through ImportedCollection. DataType is still its default value here, so
                // generated names use it until SetDataType resets them.
                var properties = new Dictionary<string, object>()
                {
                    { NameKey, GetFixedValue(featureIndex, NameKey, name?.ToString()) },
                };

                if (contentId != null)
                {
                    properties.Add(ContentIdKey, contentId);
                }
                
                
                var validFeature = new Feature(feature.Geometry, properties);
                var remappedFeature = new FeatureImportModel(validFeature);

                RemappedFeatures[featureIndex] = remappedFeature;
            }
        }

        public void SetDataType(DataType dataType, bool resetNames = true)
        {
            DataType = dataType;
            DataTypeKeys = Array.Empty<string>();
            
            switch (dataType)
            {
                case DataType.Prospect:
                    // NoMapString comes first so "not mapped" is always a choice. Union drops
                    // duplicate manager keys, and ContentType and ContentId are filtered out.
                    DataTypeKeys = new string[] { NoMapString }.Union(DataManagerFactory.GetProspectManager().GetProspectKeys).Where(x => !IsProtectedKey(x)).ToArray();
                    break;

                case DataType.ApplicationArea:
                    DataTypeKeys = new string[] { NoMapString }.Union(DataManagerFactory.GetApplicationManager().GetApplicationAreaKeys).Where(x => !IsProtectedKey(x)).ToArray();
                    break;

                case DataType.Surface:
                    // These fixed lists skip the IsProtectedKey filter, so ContentType and
                    // ContentId stay as target keys for these types.
                    DataTypeKeys = new string[] { "Name", "ContentType", "ContentId", "DataType", "UtmPosition", "GeodeticDatum", "Domain", "SurfaceCoordinateUtilities" };
                    break;
                
                case DataType.Documents:
                    DataTypeKeys = new string[] { "Name", "ContentType", "ContentId", "DataType", "Path" };
                    break;
                
                default:
                    DataTypeKeys = Array.Empty<string>();
                    break;
            }
            
            
            // Only features whose model reports valid are rewritten; the rest keep the properties
            // they had.
            var validFeatures = RemappedFeatures.Where(f => f.IsValid).Select(f => f.Feature);
            foreach (var feature in validFeatures)
            {
                feature.Properties.TryGetValue(NameKey, out var oldName);
                feature.Properties.TryGetValue(ContentIdKey, out var oldContentId);

                // Name and ContentId are read first because Clear wipes them, and the rebuild puts
                // them back.
                feature.Properties.Clear();
                
                // This compares by reference, so it is true only when the default branch left the
                // shared Array.Empty instance. Surface and Documents assign new arrays and take
                // the else branch.
                if(DataTypeKeys == Array.Empty<string>())
                {
                    var newName = oldName?.ToString();
                    // A content id that does not parse, or parses to Guid.Empty, is dropped. A
                    // blank name is dropped too, leaving the feature with no Name key.
                    Guid.TryParse(oldContentId?.ToString(), out var guid);
                    if (!newName.IsNullOrWhitespace())
                    {
                        feature.Properties.Add(NameKey, newName);
                    }

                    if (guid != Guid.Empty)
                    {
                        feature.Properties.Add(ContentIdKey, oldContentId);
                    }
                }
                else
                {
                    foreach (var key in DataTypeKeys)
                    {
                        if (key == NameKey)
                        {
                            feature.Properties.Add(key, oldName);
                            continue;
                        }
                        if (key == ContentIdKey)
                        {
                            feature.Properties.Add(key, oldContentId);
                            continue;
                        }
                            
                        // Every other target key starts empty, including the NoMapString entry for
                        // Prospect and ApplicationArea. Name and ContentId keep their old values,
                        // even null.
                        feature.Properties.Add(key, string.Empty);
                    }
                }

                // Types not listed throw NotSupportedException once a valid feature is reached.
                // DataType and DataTypeKeys are already assigned by then, and that feature's
                // properties are already rebuilt.
                switch (DataType)
                {
                    case DataType.Prospect:
                        feature.Properties["ProspectType"] = ((int)ProspectType.Other).ToString();
                        feature.Properties["Case"] = ((int)HydrocarbonCase.C).ToString();
                        break;
                    default:
                        throw new NotSupportedException();
                    case DataType.ApplicationArea:
                        break;
                    case DataType.Surface:
                        break;
                    case DataType.Documents:
                    case DataType.ProductionProfile:
                        break;
                }

            }
            
            // Replaces every feature's name with "Imported ... n", discarding names read from the
            // file.
            if (resetNames)
            {
                ResetNames();
            }
        }

        /// <summary>
        /// Converts each feature into a typed data object for the current DataType. Names still
        /// blank at this point are filled with the default name before conversion. A conversion
        /// error is stored on the feature model, and an invalid model is taken out of the import.
        /// </summary>
        public void ApplyMapping()
        {
            var keyOfName = NameKey;
            
            for (var index = 0; index < EntryCount; index++)
            {
                var featureModel = RemappedFeatures[index];
                var feature = featureModel.Feature;

                var dataName = string.Empty;
                if (feature != null)
                {
                    if (!feature.Properties.ContainsKey(keyOfName))
                    {
                        feature.Properties.Add(keyOfName, string.Empty);
                    }
                    
                    // The Name key was just added when missing, so this lookup cannot miss; a null
                    // value becomes a null string and gets a default name.
                    dataName = feature.Properties[keyOfName]?.ToString();

                    if (dataName.IsNullOrWhitespace())
                    {
                        dataName = GetDefaultMapObjectName(index);
                        featureModel.Name.Value = dataName;
                    }
                }

                Feature importModel = null;
                try
                {
                    if (feature != null)
                    {
                        // GetFeature throws for Documents, ProductionProfile and other unlisted
                        // types. The catch records the message on the model's Error and leaves
                        // importModel null.
                        importModel = GetFeature(dataName, feature.Geometry);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    featureModel.Error.Value = e.Message;
                }

                if (importModel != null)
                {
                    foreach (var kvp in feature.Properties)
                    {
                        // Only keys the typed object already has are overwritten, and protected
                        // keys are skipped. The object keeps its own generated ContentId and
                        // ContentType.
                        if (importModel.Properties.ContainsKey(kvp.Key) && !IsProtectedKey(kvp.Key))
                        {
                            importModel.Properties[kvp.Key] = kvp.Value;
                        }
                    }
                }

                // SetFeature also takes null after a failed conversion. The model's IsValid then
                // decides whether Include is cleared.
                featureModel.SetFeature(importModel);
                
                if (!featureModel.IsValid)
                {
                    featureModel.Include.Value = false;
                }
            }
        }

        public void SetUsedMepToKeys(string[] keys)
        {
            // For prospects, ProspectType and Case fall back to their defaults on every feature
            // when the user has not mapped them. Any type other than Prospect or ApplicationArea
            // throws.
            if (keys == null) throw new ArgumentNullException(nameof(keys));
            switch (DataType)
            {
                case DataType.Prospect:
                    if(!keys.Contains("ProspectType"))
                    {
                        SetProperty("ProspectType", ((int)ProspectType.Other).ToString());
                    }

                    if (!keys.Contains("Case"))
                    {
                        SetProperty("Case", ((int)HydrocarbonCase.C).ToString());
                    }
                    break;
                case DataType.ApplicationArea:
                    break;
                default:
                    throw new NotSupportedException();
            }

            // Writes the value on every model's feature. A null model or feature throws part way,
            // after earlier features were already written.
            void SetProperty(string key, string value)
            {
                if(RemappedFeatures == null) throw new ArgumentNullException(nameof(RemappedFeatures));
                for (int i = 0; i < RemappedFeatures.Length; i++)
                {
                    var model = RemappedFeatures[i];
                    if (model == null) throw new ArgumentNullException(nameof(model));
                    var feature = model.Feature;
                    if (feature == null) throw new ArgumentNullException(nameof(feature));
                    feature.Properties[key] = value;
                }
            }
        }

        /// <summary>
        /// Copies the fromKey value of each original feature into toKey on the matching remapped
        /// feature. Features whose remapped Feature is null are skipped.
        /// </summary>
        public void MapAttributes(string fromKey, string toKey)
        {
            Discard(toKey);

            for (int i = 0; i < RemappedFeatures.Length; i++)
            {
                var featureModel = RemappedFeatures[i];
                var newFeature = featureModel.Feature;
                if(newFeature == null) continue;

                // Source values come from the original collection at the same index, not from the
                // rebuilt properties.
                var wasSuccess = ImportedCollection.Features[i].Properties.TryGetValue(fromKey, out object oldValue);

                if (wasSuccess == false)
                {
                    Debug.LogError("Missing key-issue still present: "+ fromKey + ". Applying hotfix");
                    try
                    {
                        // A missing source key is added as an empty string so later calls find it.
                        // If the add throws, that feature is skipped.
                        ImportedCollection.Features[i].Properties.Add(fromKey, string.Empty);
                        oldValue = string.Empty;
                    }
                    catch (Exception e)
                    {
                        continue;
                    }
                }

                string useFixed = "";
                // SurfaceCoordinateUtilities is copied as the raw object, not through
                // GetFixedValue. When its target is Name, the name becomes an empty string.
                if (fromKey != "SurfaceCoordinateUtilities")
                {
                    useFixed = GetFixedValue(i, fromKey, oldValue?.ToString());
                }

                // A mapping to Name sets the model's Name value, not the feature's property.
                if (toKey == NameKey)
                {
                    featureModel.Name.Value = useFixed;
                }
                else
                {
                    if (fromKey == "SurfaceCoordinateUtilities")
                    {
                        newFeature.Properties[toKey] = oldValue;
                    }
                    else
                    {
                        newFeature.Properties[toKey] = useFixed;
                    }
                }
            }
        }

        public FeatureCollection GetMappedCollection()
        {
            // Only features the user kept included and whose model reports valid are exported.
            var validFeatures = RemappedFeatures.Where(f => f.Include && f.IsValid).Select(f => f.Feature);
            var mappedCollection = new FeatureCollection(validFeatures.ToList());

            return mappedCollection;
        }

        /// <summary>
        /// A value passes through only when the key is not a discard key and the value is not
        /// blank. Otherwise Name gets a default and every other key gets an empty string. Example:
        /// index 2, key "Name", value " " gives "Imported &lt;DataType.Name(false, 1)&gt; 3".
        /// </summary>
        private string GetFixedValue(int featureIndex, string key, string tryValue)
        {
            if (!Discard(key) && !tryValue.IsNullOrWhitespace())
            {
                return tryValue;
            }

            if (key == NameKey)
            {
                return GetDefaultMapObjectName(featureIndex);
            }

            return string.Empty;
        }

        private void ResetNames()
        {
            for (int featureIndex = 0; featureIndex < RemappedFeatures.Length; featureIndex++)
            {
                RemappedFeatures[featureIndex].Name.Value = GetDefaultMapObjectName(featureIndex);
            }
        }

        /// <summary>
        /// Numbering is 1-based: index 0 gives "Imported &lt;DataType.Name(false, 1)&gt; 1".
        /// </summary>
        private string GetDefaultMapObjectName(int featureIndex)
        {
            return $"Imported {DataType.Name(false, 1)} {featureIndex + 1}";
        }

        /// <summary>
        /// These keys are hidden from the Prospect and ApplicationArea mapping lists and never
        /// overwritten in ApplyMapping.
        /// </summary>
        public static bool IsProtectedKey(string key) => key.Equals("ContentType") || key.Equals("ContentId");
        /// <summary>
        /// An empty string, "Discard" or NoMapString means no mapping. A null value returns false.
        /// </summary>
        public static bool Discard(string value) => value == string.Empty || value == "Discard" || value == NoMapString;

        /// <summary>
        /// Builds a default object of the current type, serializes it as a feature with the
        /// converted geometry, and reads it back through the type's JSON reader. The result is a
        /// feature carrying the reader's geometry and object.
        /// </summary>
        private Feature GetFeature(string dataName, IGeometryObject geo)
        {
            string GetJson(IGeometryObject j, object properties)
            {
                return Newtonsoft.Json.JsonConvert.SerializeObject(new Feature(j, properties));
            }
            
            switch (DataType)
            {
                case DataType.Prospect:
                    INpdProspectIo prospectIo = new NpdProspectIoJsonNet();
                    var dataObject = new NpdProspect(dataName, Guid.NewGuid(), ProspectType.Other, HydrocarbonCase.C, "Not Set");
                    var poly = geo.ToPolygon();
                    // The JSON round trip sends the converted geometry through the same reader
                    // used for stored data.
                    var npdProspect = prospectIo.LoadFromText(GetJson(poly, dataObject));
                    return new Feature(npdProspect.GetPolygon(), npdProspect);

                case DataType.ApplicationArea:
                    Shared.Models.NPD.Applications.IApplicationAreaIo applicationAreaIo = new IO.NPD.Applications.ApplicationAreaIoJsonNet();
                    var dataObject2 = new Shared.Models.NPD.Applications.ApplicationArea(dataName, Guid.NewGuid());
                    var poly2 = geo.ToMultiPolygon();
                    var applicationArea = applicationAreaIo.LoadFromText(GetJson(poly2, dataObject2));
                    return new Feature(applicationArea.GetMultiPolygon(), applicationArea);
                
                case DataType.Surface:
                    ISurfaceIo surfaceIo = new SurfaceIoJson();
                    var poly3 = geo.ToMultiPolygon();
                    var dataObject3 = new Surface(dataName, Guid.NewGuid(), "Surface", DataType.Surface, 31, "ED50:20231", poly3);
                    var surface = surfaceIo.LoadFromText(GetJson(poly3, dataObject3));
                    return new Feature(surface.GetMultiPolygon(), surface);
                
                // Documents and ProductionProfile reach this throw; ApplyMapping catches it and
                // records the message.
                default:
                    throw new NotImplementedException($"{DataType}");
            }
        }
        
        /// <summary>
        /// Intersects the key sets of all features and flags any mismatch. Example: keys {Name, A,
        /// B}, then {Name, A}, gives common keys {Name, A} and true. No features gives (null,
        /// false).
        /// </summary>
        private static (IEnumerable<string>, bool) GetCommonAttributeKeys(FeatureCollection collection)
        {
            var valid = true;
            
            IEnumerable<string> commonKeys = null;
            if (collection.Features != null)
            {
                foreach (var feature in collection.Features)
                {
                    var keys = feature.Properties.Keys;

                    if (commonKeys != null)
                    {
                        var containsCommonKeys = keys.EqualsCollection(commonKeys);
                        commonKeys = commonKeys.Intersect(keys);

                        if (!containsCommonKeys)
                        {
                            valid = false;
                        }
                    }
                    else
                    {
                        commonKeys = keys;
                    }
                }
            }

            return (commonKeys, !valid);
        }
    }
}
