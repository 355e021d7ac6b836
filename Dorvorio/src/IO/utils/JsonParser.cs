/*
 * Checks and parses JSON feature files into GeoJSON.Net feature collections, logging to the Unity
 * console as it goes. CheckValidity and ParseFile both parse the text into a JObject, then try
 * TryParseToFeatureCollection followed by TryParseSingleToFeatureCollection. The first of these
 * searches for a "features" array whose items have "attributes" and "geometry" objects. Geometry
 * keys ("rings", "point", "points", "paths") pick the parser for each feature. CheckValidity only
 * summarises the result (entry count, one shape type, CRS text), while ParseFile returns the
 * collection itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EGIS.ShapeFileLib;
using Dorvorio.Shared.Models;
using GeoJSON.Net;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Dorvorio.IO.utils {
    public static partial class JsonParser {
        public static FileImportValidity CheckValidity(string path) {
            var validity = new FileImportValidity();
            // The read is outside the try, so a missing or unreadable file throws to the caller
            // instead of producing an invalid result.
            string jsonText = System.IO.File.ReadAllText(path);
            try {
                // A parse failure returns null here. The next call then throws on the null, which
                // is caught inside it and yields an empty collection.
                var jObj               = TryParseAsJObject(jsonText);
                var featureCollection  =
                        TryParseToFeatureCollection(jObj) ??
                        TryParseSingleToFeatureCollection(jObj);

                validity.NumberOfEntries = featureCollection.Features.Count;
                validity.FilePath.Add(path);
                var geometryTypes = featureCollection.Features.Select(x => x.Geometry.Type).Distinct().ToList();

                // An empty collection also enters this branch, and First then throws; the catch
                // below turns that into IsValid = false.
                if (geometryTypes.Count <= 1) {
                    // GeometryType is only set when all features share one geometry type; mixed
                    // files leave it at its default.
                    validity.GeometryType    = ParseShapeType(geometryTypes.First());
                }


                validity.IsUtmCoordinates    = false;

                // The CRS object is stored as its ToString text, not as parsed WKT.
                validity.CoordinateSystemWKT = featureCollection.CRS != null
                        ? featureCollection.CRS.ToString()
                        : "CoordinateSystem info missing.";
            }
            catch (Exception e) {
                validity.IsValid = false;
                Debug.LogError("Json import failed: " + e.Message + ".");
                return validity;
            }

            validity.IsValid = true;

            return validity;
        }

        private static JObject TryParseAsJObject(string jsonText) {
            try {
                return JObject.Parse(jsonText);
            }
            catch (Exception e) {
                Debug.Log("Could not parse to JObject: " + e.Message);
            }

            return null;
        }

        /// <summary>
        /// Scans the top-level properties in order and uses the first one whose serialized text
        /// contains "features" (the key name or any nested text). Each item in its value is read as
        /// a feature with "attributes" and "geometry". Items whose geometry is not recognised are
        /// dropped. On no match or any exception it returns an empty collection, not null.
        /// </summary>
        private static FeatureCollection TryParseToFeatureCollection(JObject jObj) {
            try {
                //if HasValues is false, jObj is empty

                if (jObj.HasValues) {
                    var properties      = jObj.Properties().ToArray();
                    for (int i = 0; i < jObj.Children().Count(); i++) {
                        var hasFeatures = HasFeatures(jObj.Children().ToArray()[i]);
                        if (hasFeatures) {
                            // Children of a JObject are its properties in the same order, so index
                            // i selects the matching property.
                            var    value        = properties[i].Value;
                            var    subChildren  = value.Children();
                            var    attributes = 
                                    subChildren.Select(x => x["attributes"]).ToArray();
                            var geometries = 
                                    subChildren.Select(x => x["geometry"]).ToArray();
                            var collection = new FeatureCollection();
                            for (int j = 0; j < attributes.Length; j++) {
                                var propertyDict = TryGetProperties(attributes[j]);
                                // The attributes and geometry arrays come from the same item list,
                                // so index j pairs them per feature.
                                var geoObject    = TryGetGeoObject(geometries[j]);
                                if (geoObject   != null) {
                                    var feature       = new Feature(geoObject, propertyDict);
                                    collection.Features.Add(feature);
                                }
                            }
                            return collection;
                        }
                    } 
                }
            }
            catch (Exception e) {
                Debug.Log("Could not parse to FeatureCollection: " + e.Message);
            }

            return new FeatureCollection();
        }

        /// <summary>
        /// Returns a geometry for the first property whose name, case-insensitively, is one of the
        /// four keys. It returns null when none matches, and the caller then skips the feature.
        /// </summary>
        private static IGeometryObject TryGetGeoObject(JToken token) {
            using (var coordinateValues = token.Children<JProperty>().GetEnumerator()) {
                while (coordinateValues.MoveNext()) {
                    var geometryName = coordinateValues.Current.Name;
                    // Value.First takes only the first ring or path. Its child arrays are the
                    // coordinate pairs, so later rings or paths are not read.
                    var coordinates  = coordinateValues.Current.Value.First.Children<JArray>().ToList();
                    if (geometryName.ToLower().Equals("rings")) {
                        return ParsePolygon(coordinates);
                    }

                    if (geometryName.ToLower().Equals("point")) {
                        return ParsePoint(coordinates);
                    }

                    if (geometryName.ToLower().Equals("points")) {
                        return ParseMultiPoint(coordinates);
                    }

                    if (geometryName.ToLower().Equals("paths")) {
                        return ParseLineString(coordinates);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a single-ring polygon from [x, y] pairs, with x as longitude and y as latitude.
        /// For example, [10, 20] becomes latitude 20, longitude 10. Any exception from parsing or
        /// construction reaches the catch in TryParseToFeatureCollection.
        /// </summary>
        private static GeoJSON.Net.Geometry.Polygon ParsePolygon(List<JArray> value) {
            var positions = new List<Position>(); 
            foreach (var position in value) {
                // NumberStyles.Any with the current culture accepts signs, exponents and thousands
                // separators.
                double latitude  = double.Parse(position[1].ToString(), System.Globalization.NumberStyles.Any);
                double longitude = double.Parse(position[0].ToString(), System.Globalization.NumberStyles.Any);
                var    pos       = new Position(latitude, longitude);
                positions.Add(pos);
            }

            return new Polygon(new List<LineString> { new LineString(positions) });
        }

        private static bool HasFeatures(JToken token) {
            return token.ToString().Contains("features");
        }

        private static
                Dictionary<string, object>
                TryGetProperties(JToken token) {
            // Every attribute value is stored as its JSON text, so numbers and booleans arrive as
            // strings.
            var propertyDict = new Dictionary<string, object>();
            foreach (var subchild in token.Children<JProperty>()) {
                var    name  = subchild.Name;
                string value = subchild.Value.ToString();
                propertyDict.Add(name, value);
            }

            return propertyDict;
        }

        /// <summary>
        /// Returns null unless reading the values of the first top-level property throws. In that
        /// case it logs the error and rethrows, so the exception leaves the caller's try block.
        /// </summary>
        private static FeatureCollection TryParseSingleToFeatureCollection(JObject jObj) {
            try {
                if (jObj.HasValues) {
                    var count = jObj.Values()
                                    .First()
                                    .Values()
                                    .Count();
                }
            }

            catch (Exception e) {
                Debug.LogError("Could not parse to FeatureCollection: " + e.Message);
                throw;
            }

            return null;
        }


        /// <summary>
        /// Attempts to read from a path and parse this to a FeatureCollection. This will throw an exception if it fails
        /// </summary>
        public static FeatureCollection ParseFile(string path, string datum, int utmZone) {
            string jsonText = System.IO.File.ReadAllText(path);
            // Invalid JSON throws here, before the try, without the console log.
            var    jObj     = JObject.Parse(jsonText);

            try {
                var collection =
                        TryParseToFeatureCollection(jObj) ??
                        TryParseSingleToFeatureCollection(jObj);

                return collection;
            }

            catch (Exception e) {
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Maps GeoJSON types to shapefile types. MultiPolygon becomes Polygon, MultiLineString
        /// becomes PolyLineM, and any other type becomes NullShape.
        /// </summary>
        private static ShapeType ParseShapeType(GeoJSONObjectType type) {
            switch (type) {
                case GeoJSONObjectType.Polygon:
                    return ShapeType.Polygon;
                case GeoJSONObjectType.MultiPolygon:
                    return ShapeType.Polygon;
                case GeoJSONObjectType.Point: return ShapeType.Point;
                case GeoJSONObjectType.MultiPoint: return ShapeType.Multipoint;
                case GeoJSONObjectType.LineString: return ShapeType.PolyLine;
                case GeoJSONObjectType.MultiLineString: return ShapeType.PolyLineM;
                default: return ShapeType.NullShape;
            }
        }
    }
}
