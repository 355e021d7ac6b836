/*
 * Reads oil-and-gas prospect records from GeoJSON features, or from a flat JSON document shape,
 * and builds NpdProspectCases objects from them. LoadAll walks a folder and hands each file to
 * LoadFromFile, which reads the text and passes it to LoadFromText. LoadFromText deserializes a
 * Feature, turns its geometry into a MultiPolygon, then fills the prospect from the property
 * dictionary. For several groups it accepts either a nested JSON string or flattened "Group_Field"
 * keys. LoadFromRawDataCosmos instead copies fields that a DTO already holds as typed members.
 * Shared static parsers turn int or string codes into prospect type, hydrocarbon case and seismic
 * database enums, and fall back to NotSet.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using GeoJSON.Net;
using GeoJSON.Net.Geometry;
using GeoJSON.Net.Feature;

using Dorvorio.Shared.Models;
using Dorvorio.Shared.Models.GeoJson;
using Dorvorio.Shared.Models.GeoJson.Utils;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Shared.Models.NOD.Prospect
{
    /// <summary>
    /// Declares no fields, so instances share nothing between calls, and the public static parsers
    /// can be used without an instance.
    /// </summary>
    public class NpdProspectIoJsonNet : INpdProspectIo
    {
        /// <summary>
        /// Load prospects from all GEOJSON-files in a folder
        /// </summary>
        /// <param name="source">Path to folder</param>
        /// <returns>Prospects loaded</returns>
        public IList<INpdProspect> LoadAll(string source)
        {
            // Results are collected in the order GetFiles returns, one entry per file. A file
            // whose feature is a Point yields null from LoadFromText, and that null is still added
            // to the list.
            IList<INpdProspect> prospects = new List<INpdProspect>();
            // GetFiles returns every file directly in the folder, whatever its extension, and does
            // not descend into subfolders. A missing folder throws here, before anything is
            // loaded.
            string[] fileEntries = Directory.GetFiles(source);
            foreach (var fileName in fileEntries)
            {
                // Load data from file
                INpdProspect prospect = LoadFromFile(fileName);
                prospects.Add(prospect);
            }
            return prospects;
        }

        /// <summary>
        /// Reads the whole file into memory and leaves all parsing to LoadFromText, so loading a
        /// file and loading its text give the same result.
        /// </summary>
        public INpdProspect LoadFromFile(string source)
        {
            // File.ReadAllText honours a byte-order mark and otherwise decodes as UTF-8. Missing
            // or unreadable files throw here, outside the try block of LoadFromText, so they are
            // not logged by it.
            string fileContents = File.ReadAllText(source);
            return LoadFromText(fileContents);
        }

        /// <summary>
        /// Load from json-string
        /// </summary>
        /// <param name="jsonString">Json-string</param>
        /// <returns>Prospect read from file</returns>
        public INpdProspect LoadFromText(string jsonString)
        {
            try
            {
                // This is a plain substring search, so "properties" anywhere in the text satisfies
                // it. When the word is absent the raw input is written to the console, but parsing
                // still goes ahead.
                if (!jsonString.Contains("properties"))
                {
                    Console.WriteLine(jsonString);
                }
                // The GeoJSON.Net Feature type picks the concrete geometry class from the JSON
                // "type" member. Property values that are JSON objects or arrays come back as
                // JToken instances, and later steps turn them back into JSON text with ToString
                // before deserializing them again.
                var feature = Newtonsoft.Json.JsonConvert.DeserializeObject<Feature>(jsonString);

                // Every geometry that is kept ends up as a MultiPolygon, so NpdProspectCases
                // always receives one shape type whatever the feature held.
                MultiPolygon polygon = null;

                // A single Polygon becomes the only member of a new MultiPolygon. For example, one
                // ring of five positions becomes a MultiPolygon holding one polygon with one ring.
                if (feature.Geometry.Type == GeoJSONObjectType.Polygon)
                {
                    polygon = new MultiPolygon(new List<Polygon>() { feature.Geometry.ToPolygon() });
                }
                else if (feature.Geometry.Type == GeoJSONObjectType.Point)
                {
                    // For a Point feature the method returns null before reading any property, and
                    // callers such as LoadAll receive that null.
                    return null;
                }
                else if (feature.Geometry.Type == GeoJSONObjectType.LineString)
                {
                    // The line string becomes the only ring of a new polygon. GeoJSON.Net's
                    // Polygon constructor requires closed rings, so an open line throws here; the
                    // outer catch then logs the error and rethrows it.
                    LineString lines = (LineString)feature.Geometry;
                    Polygon p = new Polygon(new List<LineString>() { lines });
                    polygon = new MultiPolygon(new List<Polygon>() { p });
                }
                else
                {
                    // All other geometry types, MultiPolygon itself included, go through the
                    // ToMultiPolygon extension.
                    polygon = feature.Geometry.ToMultiPolygon();
                }
                var properties = feature.Properties;

                // "Name" wins over "ProspectName" when both keys exist; with neither key, the name
                // stays "N/A".
                var name = "N/A";
                if (properties.TryGetValue("Name", out var nameObj))
                {
                    name = nameObj.TryParseString();
                }
                else if (properties.TryGetValue("ProspectName", out var name2))
                {
                    name = name2.TryParseString();
                }

                // "ObjectId" is checked before "OBJECTID". The value is turned into text first, so
                // both numeric and quoted ids reach ParseInt. Without either key the id keeps
                // NpdProspect.DefaultNullIntValue.
                var id = NpdProspect.DefaultNullIntValue;
                if (properties.TryGetValue("ObjectId", out var idStr))
                {
                    id = idStr.ToString().ParseInt();
                }
                else if (properties.TryGetValue("OBJECTID", out var id2Str))
                {
                    id = id2Str.ToString().ParseInt();
                }

                //Parse Guid - default value is Guid.Empty
                var referenceContentId = Guid.Empty;
                // Guid.TryParse sets its out argument to Guid.Empty when parsing fails. A
                // malformed ContentId therefore gives the same result as a missing one instead of
                // throwing.
                if (properties.TryGetValue("ContentId", out var contentId))
                {
                    Guid.TryParse(contentId.ToString(), out referenceContentId);
                }

                //Parse ProspectType - values can be in int or string formats
                if (!properties.TryGetValue("Type", out var prospectTypeObj))
                {
                    if (!properties.TryGetValue("ProspectType", out prospectTypeObj))
                    {
                        // With neither key present, the empty string goes to ParseProspectType.
                        // That method finds a non-numeric string, and ParseProspectTypeFromString
                        // maps "" to NotSet.
                        prospectTypeObj = "";
                    }
                }
                var prospectType = ParseProspectType(prospectTypeObj);
                // Name, id, content id, type and outline are fixed at construction, and everything
                // below is assigned onto this local object. If any later step throws, no prospect
                // is returned at all.
                var prospect = new NpdProspectCases(name, id, referenceContentId, prospectType, polygon);

                prospect.Block = feature.TryGetPropertyWithName("Block").TryParseString();
                prospect.ReportedByCompany = feature.TryGetPropertyWithName("ReportedByCompany").TryParseString();
                prospect.ReferenceDocument = feature.TryGetPropertyWithName("ReferenceDocument").TryParseString();
                prospect.AssessmentYear = feature.TryGetPropertyWithName("AssessmentYear").ParseInt();
                prospect.CaseNumber = feature.TryGetPropertyWithName("CaseNumber").ParseInt();
                // StructuralElement is a required key: the dictionary indexer throws
                // KeyNotFoundException when it is absent, and the matching catch below logs the
                // message and rethrows.
                prospect.StructuralElement = properties["StructuralElement"].TryParseString();

                prospect.TypeOfTrap = feature.TryGetPropertyWithName("TypeOfTrap").TryParseString();
                prospect.WaterDepthMeterMsl = feature.TryGetPropertyWithName("WaterDepthMeterMsl").ParseDouble();
                // The seismic database value may arrive as a number or as a text code;
                // ParseSeismicDb maps both forms, e.g. 1 or "3D" to ThreeDimensional.
                var seismicDbObj = feature.TryGetPropertyWithName("SeismicDatabase");
                prospect.SeismicDatabase = ParseSeismicDb(seismicDbObj);

                // A fresh ReservoirInfo is assigned first. The flattened branch then has an object
                // to write into, and a feature with no reservoir keys still gets a non-null
                // Reservoir.
                prospect.Reservoir = new ReservoirInfo();
                //In old feature class
                if (properties.TryGetValue("Reservoir", out var reservoirObj))
                {
                    var reservoirJson = reservoirObj.TryParseString();
                    if (!reservoirJson.Equals(""))
                    {
                        // Invalid JSON here has no local try, so it reaches the outer catch, which
                        // logs and rethrows.
                        var res = Newtonsoft.Json.JsonConvert.DeserializeObject<ReservoirInfo>(reservoirJson);
                        prospect.Reservoir = res;
                    }
                }
                //In new feature class
                else if (properties.Keys.Any(x => x.StartsWith("Reservoir_")))
                {
                    if (properties.TryGetValue("Reservoir_ReservoirChronoFrom", out var reservoirChronoFrom))
                    {
                        prospect.Reservoir.ReservoirChronoFrom = reservoirChronoFrom.TryParseString();
                    }
                    if (properties.TryGetValue("Reservoir_ReservoirChronoTo", out var reservoirChronoTo))
                    {
                        prospect.Reservoir.ReservoirChronoTo = reservoirChronoTo.TryParseString();
                    }
                    if (properties.TryGetValue("Reservoir_ReservoirLithoFrom", out var reservoirLithoFrom))
                    {
                        prospect.Reservoir.ReservoirLithoFrom = reservoirLithoFrom.TryParseString();
                    }
                    if (properties.TryGetValue("Reservoir_ReservoirLithoTo", out var reservoirLithoTo))
                    {
                        prospect.Reservoir.ReservoirLithoTo = reservoirLithoTo.TryParseString();
                    }

                    if (properties.TryGetValue("Reservoir_SourceRockChronoPrimary", out var reservoirSourceRockChronoPrimary))
                    {
                        prospect.Reservoir.SourceRockChronoPrimary = reservoirSourceRockChronoPrimary.TryParseString();
                    }
                    if (properties.TryGetValue("Reservoir_SourceRockChronoSecondary", out var reservoirSourceRockChronoSecondary))
                    {
                        prospect.Reservoir.SourceRockChronoSecondary = reservoirSourceRockChronoSecondary.TryParseString();
                    }
                    if (properties.TryGetValue("Reservoir_SourceRockLithoPrimary", out var reservoirSourceRockLithoPrimary))
                    {
                        prospect.Reservoir.SourceRockLithoPrimary = reservoirSourceRockLithoPrimary.TryParseString();
                    }
                    if (properties.TryGetValue("Reservoir_SourceRockLithoSecondary", out var reservoirSourceRockLithoSecondary))
                    {
                        prospect.Reservoir.SourceRockLithoSecondary = reservoirSourceRockLithoSecondary.TryParseString();
                    }
                    if (properties.TryGetValue("Reservoir_SealChrono", out var reservoirSealChrono))
                    {
                        prospect.Reservoir.SealChrono = reservoirSealChrono.TryParseString();
                    }
                    if (properties.TryGetValue("Reservoir_SealLitho", out var reservoirSealLitho))
                    {
                        prospect.Reservoir.SealLitho = reservoirSealLitho.TryParseString();
                    }
                }

                // Probability follows the same two-layout scheme as Reservoir: a nested JSON
                // string under "Probability" takes precedence, otherwise keys prefixed
                // "Probability_" are read one by one.
                prospect.Probability = new Probability();
                if (properties.TryGetValue("Probability", out var probabilityObj))
                {
                    var probabilityJson = probabilityObj.TryParseString();
                    if (!probabilityJson.Equals(""))
                    {
                        var prob = Newtonsoft.Json.JsonConvert.DeserializeObject<Probability>(probabilityJson);
                        prospect.Probability = prob;

                    }
                }
                else if (properties.Keys.Any(x => x.StartsWith("Probability_")))
                {
                    // Each flattened value is turned into text and then parsed as a double, so a
                    // JSON number such as 0.3 and a quoted "0.3" both give 0.3.
                    if (properties.TryGetValue("Probability_TotalCase", out var totalCase))
                    {
                        prospect.Probability.TotalCase = totalCase.TryParseString().ParseDouble();
                    }
                    if (properties.TryGetValue("Probability_OilCase", out var oilCase))
                    {
                        prospect.Probability.OilCase = oilCase.TryParseString().ParseDouble();
                    }
                    if (properties.TryGetValue("Probability_GasCase", out var gasCase))
                    {
                        prospect.Probability.GasCase = gasCase.TryParseString().ParseDouble();
                    }
                    if (properties.TryGetValue("Probability_OilAndGasCase", out var oilAndGasCase))
                    {
                        prospect.Probability.OilAndGasCase = oilAndGasCase.TryParseString().ParseDouble();
                    }
                    if (properties.TryGetValue("Probability_ReservoirP1", out var reservoirP1))
                    {
                        prospect.Probability.ReservoirP1 = reservoirP1.TryParseString().ParseDouble();
                    }
                    if (properties.TryGetValue("Probability_TrapP2", out var trapP2))
                    {
                        prospect.Probability.TrapP2 = trapP2.TryParseString().ParseDouble();
                    }
                    if (properties.TryGetValue("Probability_ChargeP3", out var chargeP3))
                    {
                        prospect.Probability.ChargeP3 = chargeP3.TryParseString().ParseDouble();
                    }
                    if (properties.TryGetValue("Probability_RetentionP4", out var retentionP4))
                    {
                        prospect.Probability.RetentionP4 = retentionP4.TryParseString().ParseDouble();
                    }
                }

                prospect.Source = feature.TryGetPropertyWithName("Source").TryParseString();
                prospect.Evaluation = feature.TryGetPropertyWithName("Evaluation").TryParseString();
                prospect.Result = feature.TryGetPropertyWithName("Result").TryParseString();
                prospect.MainRisk = feature.TryGetPropertyWithName("MainRisk").TryParseString();
                prospect.Play = feature.TryGetPropertyWithName("Play").TryParseString();

                var belongsToLicence = NpdProspect.DefaultNullStringValue;
                // The licence name is kept only when the key exists and its text form is
                // non-empty. An empty value leaves NpdProspect.DefaultNullStringValue in place.
                if (feature.Properties.TryGetValue("BelongsToLicence", out var belongsToLicenceObj) && !string.IsNullOrEmpty(belongsToLicenceObj.ToString()))
                {
                    belongsToLicence = belongsToLicenceObj.TryParseString();
                }
                prospect.BelongsToLicence = belongsToLicence;

                // The licence reference is expected as a nested object. Its JSON text is
                // deserialized into a ContentIdentifier, and a null result leaves LicenceRef
                // unassigned here.
                if (feature.Properties.TryGetValue("LicenceRef", out var licenceRefObj) && licenceRefObj != null)
                {
                    var licenceRef = Newtonsoft.Json.JsonConvert.DeserializeObject<ContentIdentifier>(licenceRefObj.ToString());
                    if (licenceRef != null)
                    {
                        prospect.LicenceRef = licenceRef;
                    }
                }

                if (feature.Properties.TryGetValue("GeoxId", out var geoxIdObj))
                {
                    // The value is turned into text and parsed, with DefaultNullIntValue passed to
                    // ParseInt as the fallback.
                    prospect.GeoxId = geoxIdObj.ToString().ParseInt(NpdProspect.DefaultNullIntValue);
                }
                if (feature.Properties.TryGetValue("RepId", out var repIdObj))
                {
                    prospect.RepId = repIdObj.TryParseString();
                }
                
                //If geojson-polygons are sent to client as text instead of geometry-objects.
                //This may happen in future because of the limitations on geojson-class
                if (feature.Properties.TryGetValue("P10Polygon", out var p10extensionObj) && p10extensionObj != null)
                {
                    // Each P10 or P90 outline is deserialized from the value's text. Invalid
                    // MultiPolygon JSON is logged and the polygon set to null, so a bad outline
                    // does not stop the rest of the load.
                    try
                    {
                        prospect.P10Polygon = Newtonsoft.Json.JsonConvert.DeserializeObject<MultiPolygon>(p10extensionObj.ToString());
                    }
                    catch (Exception error)
                    {
                        Console.WriteLine(error);
                        prospect.P10Polygon = null;
                    }
                }
                if (feature.Properties.TryGetValue("P90Polygon", out var p90extensionObj) && p90extensionObj != null)
                {
                    try
                    {
                        prospect.P90Polygon = Newtonsoft.Json.JsonConvert.DeserializeObject<MultiPolygon>(p90extensionObj.ToString());
                    }
                    catch (Exception error)
                    {
                        Console.WriteLine(error);
                        prospect.P90Polygon = null;
                    }
                }

                // Read cases
                if (properties.ContainsKey("Case1"))
                {
                    // A case is added only when its key exists with a non-null value. A feature
                    // with Case1 and Case3 but no Case2 therefore adds indices 1 and 3 only.
                    if (properties.TryGetValue("Case1", out var case1Obj) && case1Obj != null)
                    {
                        Case case1 = Newtonsoft.Json.JsonConvert.DeserializeObject<Case>(case1Obj.ToString());
                        prospect.AddCase(case1, 1);
                    }
                    if (properties.TryGetValue("Case2", out var case2Obj) && case2Obj != null)
                    {
                        Case case2 = Newtonsoft.Json.JsonConvert.DeserializeObject<Case>(case2Obj.ToString());
                        prospect.AddCase(case2, 2);
                    }
                    if (properties.TryGetValue("Case3", out var case3Obj) && case3Obj != null)
                    {
                        Case case3 = Newtonsoft.Json.JsonConvert.DeserializeObject<Case>(feature.TryGetPropertyWithName("Case3"));
                        prospect.AddCase(case3, 3);
                    }
                }
                else
                {
                    // Read parameters of a single case

                    var caseObj = feature.TryGetPropertyWithName("Case");
                    // Without a "Case1" key, the feature describes one case in flat properties.
                    // Its hydrocarbon code under "Case" is written onto prospect.Case1, which
                    // therefore must already exist after construction.
                    prospect.Case1.HcCase = ParseHcCase(caseObj);

                    // The flattened branch writes into the GasMainPhase, GasAssociatedPhase,
                    // OilMainPhase and OilAssociatedPhase members of this new Resources, so those
                    // members must be non-null on a fresh instance.
                    prospect.InPlaceResources = new Resources();
                    //In old feature class version
                    if (properties.TryGetValue("InPlaceResources", out var inPlaceResources))
                    {
                        var inPlaceResourcesJson = inPlaceResources.TryParseString();
                        if (!inPlaceResourcesJson.Equals(""))
                        {
                            try
                            {
                                var ipr = Newtonsoft.Json.JsonConvert.DeserializeObject<Resources>(inPlaceResourcesJson);
                                prospect.InPlaceResources = ipr;

                            }
                            catch (Exception e)
                            {
                                Console.WriteLine(e);
                            }
                        }
                    }
                    //In new feature class version
                    else if (properties.Keys.Any(x => x.StartsWith("InPlaceResources_")))
                    {
                        if (properties.Keys.Any(x => x.StartsWith("InPlaceResources_GasMainPhase")))
                        {
                            if (properties.TryGetValue("InPlaceResources_GasMainPhase_LowP90", out var gasLowP90))
                            {
                                prospect.InPlaceResources.GasMainPhase.LowP90 = gasLowP90.ToString().ParseDouble();
                            }
                            if (properties.TryGetValue("InPlaceResources_GasMainPhase_BaseMode", out var gasBaseMode))
                            {
                                prospect.InPlaceResources.GasMainPhase.BaseMode = gasBaseMode.ToString().ParseDouble();
                            }
                            if (properties.TryGetValue("InPlaceResources_GasMainPhase_BaseMean", out var gasBaseMean))
                            {
                                prospect.InPlaceResources.GasMainPhase.BaseMean = gasBaseMean.ToString().ParseDouble();
                            }
                            if (properties.TryGetValue("InPlaceResources_GasMainPhase_HighP10", out var gasHighP10))
                            {
                                prospect.InPlaceResources.GasMainPhase.HighP10 = gasHighP10.ToString().ParseDouble();
                            }
                        }
                        if (properties.Keys.Any(x => x.StartsWith("InPlaceResources_GasAssociatedPhase")))
                        {
                            if (properties.TryGetValue("InPlaceResources_GasAssociatedPhase_LowP90", out var gasLowP90))
                            {
                                prospect.InPlaceResources.GasAssociatedPhase.LowP90 = gasLowP90.ToString().ParseDouble();
                            }
                            if (properties.TryGetValue("InPlaceResources_GasAssociatedPhase_BaseMode", out var gasBaseMode))
                            {
                                prospect.InPlaceResources.GasAssociatedPhase.BaseMode = gasBaseMode.ToString().ParseDouble();
                            }
                            if (properties.TryGetValue("InPlaceResources_GasAssociatedPhase_BaseMean", out var gasBaseMean))
                            {
                                prospect.InPlaceResources.GasAssociatedPhase.BaseMean = gasBaseMean.ToString().ParseDouble();
                            }
                            if (properties.TryGetValue("InPlaceResources_GasAssociatedPhase_HighP10", out var gasHighP10))
                            {
                                prospect.InPlaceResources.GasAssociatedPhase.HighP10 = gasHighP10.ToString().ParseDouble();
                            }
                        }
                        if (properties.Keys.Any(x => x.StartsWith("InPlaceResources_OilMainPhase")))
                        {
                            if (properties.TryGetValue("InPlaceResources_OilMainPhase_LowP90", out var oilLowP90))
                            {
                                prospect.InPlaceResources.OilMainPhase.LowP90 = oilLowP90.ToString().ParseDouble();
                            }
                            if (properties.TryGetValue("InPlaceResources_OilMainPhase_BaseMode", out var oilBaseMode))
                            {
                                prospect.InPlaceResources.OilMainPhase.BaseMode = oilBaseMode.ToString().ParseDouble();
                            }
                            if (properties.TryGetValue("InPlaceResources_OilMainPhase_BaseMean", out var oilBaseMean))
                            {
                                prospect.InPlaceResources.OilMainPhase.BaseMean = oilBaseMean.ToString().ParseDouble();
                            }
                            if (properties.TryGetValue("InPlaceResources_OilMainPhase_HighP10", out var oilHighP10))
                            {
                                prospect.InPlaceResources.OilMainPhase.HighP10 = oilHighP10.ToString().ParseDouble();
                            }
                        }
                        if (properties.Keys.Any(x => x.StartsWith("InPlaceResources_OilAssociatedPhase")))
                        {
                            if (properties.TryGetValue("InPlaceResources_OilAssociatedPhase_LowP90", out var oilLowP90))
                            {
                                prospect.InPlaceResources.OilAssociatedPhase.LowP90 = oilLowP90.ToString().ParseDouble();
                            }
                            if (properties.TryGetValue("InPlaceResources_OilAssociatedPhase_BaseMode", out var oilBaseMode))
                            {
                                prospect.InPlaceResources.OilAssociatedPhase.BaseMode = oilBaseMode.ToString().ParseDouble();
                            }
                            if (properties.TryGetValue("InPlaceResources_OilAssociatedPhase_BaseMean", out var oilBaseMean))
                            {
                                prospect.InPlaceResources.OilAssociatedPhase.BaseMean = oilBaseMean.ToString().ParseDouble();
                            }
                            if (properties.TryGetValue("InPlaceResources_OilAssociatedPhase_HighP10", out var oilHighP10))
                            {
                                prospect.InPlaceResources.OilAssociatedPhase.HighP10 = oilHighP10.ToString().ParseDouble();
                            }
                        }
                    }


                    // Recoverable resources follow exactly the same nested-or-flattened rules as
                    // in-place resources, with the prefix RecoverableResources_ in place of
                    // InPlaceResources_.
                    prospect.RecoverableResources = new Resources();
                    //In old feature class version
                    if (properties.TryGetValue("RecoverableResources", out var recoverableResources))
                    {
                        var recoverableResourcesJson = recoverableResources.TryParseString();
                        if (!recoverableResourcesJson.Equals(""))
                        {
                            try
                            {
                                var resources = Newtonsoft.Json.JsonConvert.DeserializeObject<Resources>(recoverableResourcesJson);
                                prospect.RecoverableResources = resources;

                            }
                            catch (Exception e)
                            {
                                Console.WriteLine(e);
                            }
                        }
                    }
                    //In new feature class version
                    else if (properties.Keys.Any(x => x.StartsWith("RecoverableResources_")))
                    {
                        if (properties.Keys.Any(x => x.StartsWith("RecoverableResources_GasMainPhase")))
                        {
                            if (properties.TryGetValue("RecoverableResources_GasMainPhase_LowP90", out var gasLowP90))
                            {
                                prospect.RecoverableResources.GasMainPhase.LowP90 = gasLowP90.ToString().ParseDouble();
                            }
                            if (properties.TryGetValue("RecoverableResources_GasMainPhase_BaseMode", out var gasBaseMode))
                            {
                                prospect.RecoverableResources.GasMainPhase.BaseMode = gasBaseMode.ToString().ParseDouble();
                            }
                            if (properties.TryGetValue("RecoverableResources_GasMainPhase_BaseMean", out var gasBaseMean))
                            {
                                prospect.RecoverableResources.GasMainPhase.BaseMean = gasBaseMean.ToString().ParseDouble();
                            }
                            if (properties.TryGetValue("RecoverableResources_GasMainPhase_HighP10", out var gasHighP10))
                            {
                                prospect.RecoverableResources.GasMainPhase.HighP10 = gasHighP10.ToString().ParseDouble();
                            }
                        }
                        if (properties.Keys.Any(x => x.StartsWith("RecoverableResources_GasAssociatedPhase")))
                        {
                            if (properties.TryGetValue("RecoverableResources_GasAssociatedPhase_LowP90", out var gasLowP90))
                            {
                                prospect.RecoverableResources.GasAssociatedPhase.LowP90 = gasLowP90.ToString().ParseDouble();
                            }
                            if (properties.TryGetValue("RecoverableResources_GasAssociatedPhase_BaseMode", out var gasBaseMode))
                            {
                                prospect.RecoverableResources.GasAssociatedPhase.BaseMode = gasBaseMode.ToString().ParseDouble();
                            }
                            if (properties.TryGetValue("RecoverableResources_GasAssociatedPhase_BaseMean", out var gasBaseMean))
                            {
                                prospect.RecoverableResources.GasAssociatedPhase.BaseMean = gasBaseMean.ToString().ParseDouble();
                            }
                            if (properties.TryGetValue("RecoverableResources_GasAssociatedPhase_HighP10", out var gasHighP10))
                            {
                                prospect.RecoverableResources.GasAssociatedPhase.HighP10 = gasHighP10.ToString().ParseDouble();
                            }
                        }
                        if (properties.Keys.Any(x => x.StartsWith("RecoverableResources_OilMainPhase")))
                        {
                            if (properties.TryGetValue("RecoverableResources_OilMainPhase_LowP90", out var oilLowP90))
                            {
                                prospect.RecoverableResources.OilMainPhase.LowP90 = oilLowP90.ToString().ParseDouble();
                            }
                            if (properties.TryGetValue("RecoverableResources_OilMainPhase_BaseMode", out var oilBaseMode))
                            {
                                prospect.RecoverableResources.OilMainPhase.BaseMode = oilBaseMode.ToString().ParseDouble();
                            }
                            if (properties.TryGetValue("RecoverableResources_OilMainPhase_BaseMean", out var oilBaseMean))
                            {
                                prospect.RecoverableResources.OilMainPhase.BaseMean = oilBaseMean.ToString().ParseDouble();
                            }
                            if (properties.TryGetValue("RecoverableResources_OilMainPhase_HighP10", out var oilHighP10))
                            {
                                prospect.RecoverableResources.OilMainPhase.HighP10 = oilHighP10.ToString().ParseDouble();
                            }
                        }
                        if (properties.Keys.Any(x => x.StartsWith("RecoverableResources_OilAssociatedPhase")))
                        {
                            if (properties.TryGetValue("RecoverableResources_OilAssociatedPhase_LowP90", out var oilLowP90))
                            {
                                prospect.RecoverableResources.OilAssociatedPhase.LowP90 = oilLowP90.ToString().ParseDouble();
                            }
                            if (properties.TryGetValue("RecoverableResources_OilAssociatedPhase_BaseMode", out var oilBaseMode))
                            {
                                prospect.RecoverableResources.OilAssociatedPhase.BaseMode = oilBaseMode.ToString().ParseDouble();
                            }
                            if (properties.TryGetValue("RecoverableResources_OilAssociatedPhase_BaseMean", out var oilBaseMean))
                            {
                                prospect.RecoverableResources.OilAssociatedPhase.BaseMean = oilBaseMean.ToString().ParseDouble();
                            }
                            if (properties.TryGetValue("RecoverableResources_OilAssociatedPhase_HighP10", out var oilHighP10))
                            {
                                prospect.RecoverableResources.OilAssociatedPhase.HighP10 = oilHighP10.ToString().ParseDouble();
                            }
                        }
                    }


                    // A nested JSON string under "Parameters" takes precedence here as well. This
                    // deserialization has no local try, so malformed Parameters JSON ends the load
                    // through the outer catch.
                    prospect.Parameters = new ProspectParameters();
                    if (properties.TryGetValue("Parameters", out var parameters))
                    {
                        var parametersJson = parameters.TryParseString();
                        if (!parametersJson.Equals(""))
                        {
                            var pp = Newtonsoft.Json.JsonConvert.DeserializeObject<ProspectParameters>(parametersJson);
                            prospect.Parameters = pp;
                        }
                    }
                    else if (properties.Keys.Any(x => x.StartsWith("Parameters_")))
                    {
                        if (properties.TryGetValue("Parameters_DepthToTopOfProspect_Base", out var DepthToTopOfProspect))
                        {
                            prospect.Parameters.DepthToTopOfProspect.Base = DepthToTopOfProspect.TryParseString().ParseDouble();
                        }
                        if (properties.TryGetValue("Parameters_AreaOfClosure_Base", out var AreaOfClosure))
                        {
                            prospect.Parameters.AreaOfClosure.Base = AreaOfClosure.TryParseString().ParseDouble();
                        }
                        if (properties.TryGetValue("Parameters_ReservoirThickness_Base", out var ReservoirThickness))
                        {
                            prospect.Parameters.ReservoirThickness.Base = ReservoirThickness.TryParseString().ParseDouble();
                        }
                        if (properties.TryGetValue("Parameters_HcColumnInProspect_Base", out var HcColumnInProspect))
                        {
                            prospect.Parameters.HcColumnInProspect.Base = HcColumnInProspect.TryParseString().ParseDouble();
                        }
                        if (properties.TryGetValue("Parameters_GrossRockVol_Base", out var GrossRockVol))
                        {
                            prospect.Parameters.GrossRockVol.Base = GrossRockVol.TryParseString().ParseDouble();
                        }
                        if (properties.TryGetValue("Parameters_NetGross_Base", out var NetGross))
                        {
                            prospect.Parameters.NetGross.Base = NetGross.TryParseString().ParseDouble();
                        }
                        if (properties.TryGetValue("Parameters_Porosity_Base", out var Porosity))
                        {
                            prospect.Parameters.Porosity.Base = Porosity.TryParseString().ParseDouble();
                        }
                        if (properties.TryGetValue("Parameters_Permeability_Base", out var Permeability))
                        {
                            prospect.Parameters.Permeability.Base = Permeability.TryParseString().ParseDouble();
                        }
                        if (properties.TryGetValue("Parameters_WaterSaturation_Base", out var WaterSaturation))
                        {
                            prospect.Parameters.WaterSaturation.Base = WaterSaturation.TryParseString().ParseDouble();
                        }
                        if (properties.TryGetValue("Parameters_Bg_Base", out var Bg))
                        {
                            prospect.Parameters.Bg.Base = Bg.TryParseString().ParseDouble();
                        }
                        if (properties.TryGetValue("Parameters_Bo_Base", out var Bo))
                        {
                            prospect.Parameters.Bo.Base = Bo.TryParseString().ParseDouble();
                        }
                        if (properties.TryGetValue("Parameters_GorFreeGas_Base", out var GorFreeGas))
                        {
                            prospect.Parameters.GorFreeGas.Base = GorFreeGas.TryParseString().ParseDouble();
                        }
                        if (properties.TryGetValue("Parameters_GorOil_Base", out var GorOil))
                        {
                            prospect.Parameters.GorOil.Base = GorOil.TryParseString().ParseDouble();
                        }
                        if (properties.TryGetValue("Parameters_RecovOilMain_Base", out var RecovOilMain))
                        {
                            prospect.Parameters.RecovOilMain.Base = RecovOilMain.TryParseString().ParseDouble();
                        }
                        if (properties.TryGetValue("Parameters_RecovGasAss_Base", out var RecovGasAss))
                        {
                            prospect.Parameters.RecovGasAss.Base = RecovGasAss.TryParseString().ParseDouble();
                        }
                        if (properties.TryGetValue("Parameters_RecovGasMain_Base", out var RecovGasMain))
                        {
                            prospect.Parameters.RecovGasMain.Base = RecovGasMain.TryParseString().ParseDouble();
                        }
                        if (properties.TryGetValue("Parameters_RecovLiquidAss_Base", out var RecovLiquidAss))
                        {
                            prospect.Parameters.RecovLiquidAss.Base = RecovLiquidAss.TryParseString().ParseDouble();
                        }
                    }

                    prospect.TemperatureTopRes = feature.TryGetPropertyWithName("TemperatureTopRes").ParseDouble();
                    prospect.PressureTopRes = feature.TryGetPropertyWithName("PressureTopRes").ParseDouble();
                    prospect.CutoffCriteria1 = feature.TryGetPropertyWithName("CutoffCriteria1").TryParseString();
                    prospect.CutoffCriteria2 = feature.TryGetPropertyWithName("CutoffCriteria2").TryParseString();
                    prospect.CutoffCriteria3 = feature.TryGetPropertyWithName("CutoffCriteria3").TryParseString();
                    // The nearest infrastructure reference is read like LicenceRef: the nested
                    // object's text is deserialized into a ContentIdentifier and assigned only
                    // when the result is non-null.
                    if (feature.Properties.TryGetValue("NearestRelevantInfrastructure", out var infrastructureObj) && infrastructureObj != null)
                    {
                        var infrastructureRef = Newtonsoft.Json.JsonConvert.DeserializeObject<ContentIdentifier>(infrastructureObj.ToString());
                        if (infrastructureRef != null)
                        {
                            prospect.NearestRelevantInfrastructure = infrastructureRef;
                        }
                    }
                    if (feature.Properties.TryGetValue("NearestRelevantInfraKm", out var nearestRelevantInfraKmObj))
                    {
                        // The distance falls back to NpdProspect.DefaultNullDoubleValue, which is
                        // passed to ParseDouble as the default.
                        prospect.NearestRelevantInfraKm = nearestRelevantInfraKmObj.ToString().ParseDouble(NpdProspect.DefaultNullDoubleValue);
                    }

                    // The comment text goes through AppendComment rather than plain assignment, so
                    // anything the prospect already holds is kept.
                    prospect.AppendComment(feature.TryGetPropertyWithName("Comments").TryParseString());
                }

                // Both layouts return the same object here. On the multi-case path this method
                // sets no resources, parameters, infrastructure or comments.
                return prospect;
            }
            catch (KeyNotFoundException ex)
            {
                // KeyNotFoundException, such as a missing StructuralElement, is handled like any
                // other exception: the message is written to the console, and a bare throw
                // rethrows the original exception with its stack trace.
                Console.WriteLine(ex.Message);
                throw;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Load from json-string assuming format as given from Cosmos
        /// </summary>
        /// <param name="text">Json-string</param>
        /// <returns>Prospect read from file</returns>
        public INpdProspect LoadFromRawDataCosmos(string text)
        {
            // The DTO already has typed members, so no key-name fallbacks or flattened layouts
            // apply. A text of "null" makes DeserializeObject return null, and the method passes
            // that on.
            var feature = Newtonsoft.Json.JsonConvert.DeserializeObject<ProspectRawCosmosDto>(text);
            if (feature == null)
            {
                return null;
            }
            var name = (string)feature.Name;

            // Guid.Parse throws when the id is missing or malformed, whereas LoadFromText falls
            // back to Guid.Empty.
            var referenceContentId = Guid.Parse(feature.ReferenceContentId);

            var id = feature.ObjectId;

            //Parse ProspectType - values can be in int or string formats
            var prospectType = ParseProspectType(feature.ProspectType);
            // The geometry is passed on as the DTO holds it, without the Point, Polygon and
            // LineString handling of LoadFromText.
            var prospect = new NpdProspectCases(name, id, referenceContentId, prospectType, feature.Geometry);
            prospect.Block = feature.Block;
            prospect.ReportedByCompany = feature.ReportedByCompany;
            prospect.ReferenceDocument = feature.ReferenceDocument;
            prospect.AssessmentYear = feature.AssessmentYear;
            prospect.CaseNumber = feature.CaseNumber;
            prospect.StructuralElement = feature.StructuralElement;

            prospect.WaterDepthMeterMsl = feature.WaterDepthMeterMsl;
            // The DTO holds the seismic database as an int, so only the numeric table applies, and
            // any code other than 0 or 1 gives NotSet.
            prospect.SeismicDatabase = ParseSeismicDbFromInt(feature.SeismicDatabase);
            prospect.TypeOfTrap = feature.TypeOfTrap;


            prospect.Reservoir = feature.Reservoir;
            prospect.Probability = feature.Probability;


            // Case1 is added unconditionally, even when the DTO holds null for it. Case2 and Case3
            // are added only when non-null, at their fixed indices.
            prospect.AddCase(feature.Case1, 1);
            if (feature.Case2 != null)
            {
                prospect.AddCase(feature.Case2, 2);
            }
            if (feature.Case3 != null)
            {
                prospect.AddCase(feature.Case3, 3);
            }

            prospect.Source = feature.Source;
            prospect.Evaluation = feature.Evaluation;
            prospect.Result = feature.Result;
            prospect.MainRisk = feature.MainRisk;
            prospect.Play = feature.Play;

            prospect.BelongsToLicence = feature.BelongsToLicence;
            prospect.LicenceRef = feature.LicenceRef;

            prospect.GeoxId = feature.GeoxId;
            prospect.RepId = feature.RepId;

            prospect.P10Polygon = feature.P10Polygon;
            prospect.P90Polygon = feature.P90Polygon;


            return prospect;
        }
        /// <summary>
        /// Accepts a boxed int, integer-looking text, or a code word. The first test catches ints
        /// and any object whose text is an invariant-culture integer, so 2, a boxed long 2L or "2"
        /// all become Lead. Other strings go to the word table, e.g. "Prosp" becomes Prospect. A
        /// non-string whose text is not an integer, such as 2.5, gives NotSet.
        /// </summary>
        public static ProspectType ParseProspectType(object prospectTypeObj)
        {
            if (prospectTypeObj is int || int.TryParse(prospectTypeObj.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out _))
            {
                return ParseProspectTypeFromInt(prospectTypeObj.ToString().ParseInt());
            }
            if (prospectTypeObj is string)
            {
                // A string reaching this point has already failed the invariant-culture test. This
                // second attempt uses the current culture, and anything it rejects is matched by
                // name.
                if (int.TryParse(prospectTypeObj.ToString(), out var prospectTypeInt))
                {
                    return ParseProspectTypeFromInt(prospectTypeInt);
                }

                return ParseProspectTypeFromString(prospectTypeObj.ToString());
            }

            return ProspectType.NotSet;
        }
        /// <summary>
        /// Codes outside 0 to 2, such as -1 or 7, give NotSet rather than an error.
        /// </summary>
        private static ProspectType ParseProspectTypeFromInt(int type)
        {
            return type switch
            {
                0 => ProspectType.Discovery,
                1 => ProspectType.Prospect,
                2 => ProspectType.Lead,
                _ => ProspectType.NotSet
            };
        }
        private static ProspectType ParseProspectTypeFromString(string type)
        {
            // Lower-casing makes the match case-insensitive, so "LEAD" and "Lead" both map to
            // Lead. Spaces are not trimmed, so " lead" gives NotSet.
            type = type.ToLower();
            return type switch
            {
                "p" => ProspectType.Prospect,
                "prosp" => ProspectType.Prospect,
                "prospect" => ProspectType.Prospect,
                "prospects" => ProspectType.Prospect,
                "lead" => ProspectType.Lead,
                "leads" => ProspectType.Lead,
                "l" => ProspectType.Lead,
                "d" => ProspectType.Discovery,
                "disc" => ProspectType.Discovery,
                "discovery" => ProspectType.Discovery,
                _ => ProspectType.NotSet
            };
        }

        /// <summary>
        /// Same three-step shape as ParseProspectType: integer text goes to the numeric table (1
        /// becomes Gas), other strings go to the word table ("Oil/Gas" becomes OilAndGas), and any
        /// other object becomes NotSet.
        /// </summary>
        public static HydrocarbonCase ParseHcCase(object hcCaseObj)
        {
            if (hcCaseObj is int || int.TryParse(hcCaseObj.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out _))
            {
                return ParseHcCaseFromInt(hcCaseObj.ToString().ParseInt());
            }
            if (hcCaseObj is string)
            {
                if (int.TryParse(hcCaseObj.ToString(), out var hcCaseInt))
                {
                    return ParseHcCaseFromInt(hcCaseInt);
                }
                return ParseHcCaseFromString(hcCaseObj.ToString());
            }

            return HydrocarbonCase.NotSet;
        }
        /// <summary>
        /// Codes outside 0 to 2 give NotSet. Other has no numeric code, so it can only be reached
        /// through text.
        /// </summary>
        private static HydrocarbonCase ParseHcCaseFromInt(int hcType)
        {
            return hcType switch
            {
                0 => HydrocarbonCase.Oil,
                1 => HydrocarbonCase.Gas,
                2 => HydrocarbonCase.OilAndGas,
                _ => HydrocarbonCase.NotSet
            };
        }
        private static HydrocarbonCase ParseHcCaseFromString(string hcType)
        {
            // Lower-casing lets "OIL+GAS" and "oil+gas" match alike. The combined forms accept
            // several separators, but any spelling not listed, such as "gas/oil", gives NotSet.
            hcType = hcType.ToLower();
            return hcType switch
            {
                "oil" => HydrocarbonCase.Oil,
                "o" => HydrocarbonCase.Oil,
                "gas" => HydrocarbonCase.Gas,
                "g" => HydrocarbonCase.Gas,
                ("oilandgas")=> HydrocarbonCase.OilAndGas,
                ("oil/gas")=> HydrocarbonCase.OilAndGas,
                ("oilgas")=> HydrocarbonCase.OilAndGas,
                ("oil-gas")=> HydrocarbonCase.OilAndGas,
                ("oil&gas")=> HydrocarbonCase.OilAndGas,
                ("oil gas")=> HydrocarbonCase.OilAndGas,
                ("oil+gas")=> HydrocarbonCase.OilAndGas,
                "other" => HydrocarbonCase.Other,
                _ => HydrocarbonCase.NotSet
            };
        }

        //2D = 0, 3D = 1
        public static SeismicDatabase ParseSeismicDb(object seismicDbObj)
        {
            // Same int-or-string scheme as the other parsers. "3D" is not an integer, lower-cases
            // to "3d" and maps to ThreeDimensional, while 0 or "0" map to TwoDimensional.
            if (seismicDbObj is int || int.TryParse(seismicDbObj.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out _))
            {
                return ParseSeismicDbFromInt(seismicDbObj.ToString().ParseInt());
            }
            if (seismicDbObj is string)
            {
                if (int.TryParse(seismicDbObj.ToString(), out var seismicDbType))
                {
                    return ParseSeismicDbFromInt(seismicDbType);
                }

                return ParseSeismicDatabaseFromString(seismicDbObj.ToString());
            }
            return SeismicDatabase.NotSet;
        }
        /// <summary>
        /// Only 0 and 1 are known codes; any other number gives NotSet.
        /// </summary>
        private static SeismicDatabase ParseSeismicDbFromInt(int type)
        {
            return type switch
            {
                0 => SeismicDatabase.TwoDimensional,
                1 => SeismicDatabase.ThreeDimensional,
                _ => SeismicDatabase.NotSet
            };
        }
        private static SeismicDatabase ParseSeismicDatabaseFromString(string type)
        {
            // Matching is case-insensitive through ToLower. Forms such as "3-D" or "3 d" are not
            // listed and give NotSet.
            type = type.ToLower();
            return type switch
            {
                "2d" => SeismicDatabase.TwoDimensional,
                "twodimensional" => SeismicDatabase.TwoDimensional,
                "3d" => SeismicDatabase.ThreeDimensional,
                "threedimensional" => SeismicDatabase.ThreeDimensional,
                _ => SeismicDatabase.NotSet
            };
        }
    }

}
