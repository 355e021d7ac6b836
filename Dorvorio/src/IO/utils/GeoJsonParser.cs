/*
 * Reads GeoJSON files with Json.NET and GeoJSON.Net. Both CheckValidity and ParseFile first try
 * the text as a FeatureCollection. If that yields null, they try it as a single Feature wrapped in
 * a one-element collection. CheckValidity fills a FileImportValidity summary with the feature
 * count, one shared shape type and the CRS text, and reports failure through IsValid rather than
 * by throwing. ParseFile returns the collection itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EGIS.ShapeFileLib;
using GeoJSON.Net;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Newtonsoft.Json;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Dorvorio.IO.utils
{
    public static class GeoJsonParser
    {
        public static FileImportValidity CheckValidity(string path)
        {
            var validity = new FileImportValidity();
            // The read sits outside the try, so a missing or unreadable file throws to the caller
            // instead of returning an invalid result.
            var jsonText = File.ReadAllText(path);
            validity.FilePath.Add(path);
            try
            {
                var geoJson = TryParseToFeatureCollection(jsonText);
                if (geoJson == null)
                {
                    geoJson = TryParseSingleToFeatureCollection(jsonText);
                }
                validity.NumberOfEntries = geoJson.Features.Count;
                var featureTypes = geoJson.Features.Select(x => x.Geometry.Type).Distinct().ToList();
                // A single common geometry type is mapped to a ShapeType, and mixed types leave
                // the NullShape default. With no features, First throws and the catch marks the
                // file invalid.
                if (featureTypes.Count <= 1)
                {
                    validity.GeometryType = ParseShapeType(featureTypes.First());
                }
                // This is always false here, because the coordinates are not inspected.
                validity.IsUtmCoordinates = false;
                validity.CoordinateSystemWKT = geoJson.CRS != null ? geoJson.CRS.ToString() : "CoordinateSystem info missing.";
            }
            catch (System.Exception e)
            {
                validity.IsValid = false;
                UnityEngine.Debug.LogError($"GeoJson import failed: {e.Message}.");
                return validity;
            }

            validity.IsValid = true;
            return validity;
        }

        private static FeatureCollection TryParseToFeatureCollection(string jsonText)
        {
            try
            {
                // Any deserialization exception is logged and turned into null, which sends the
                // caller on to the single-Feature attempt.
                return  JsonConvert.DeserializeObject<FeatureCollection>(jsonText);
            }
            catch (System.Exception e)
            {
                Debug.Log("Could not parse to FeatureCollection: " + e.Message);
            }

            return null;
        }

        private static FeatureCollection TryParseSingleToFeatureCollection(string jsonText)
        {
            try
            {
                var feature = JsonConvert.DeserializeObject<Feature>(jsonText);
                return new FeatureCollection(new List<Feature>(){feature});
            }
            catch (System.Exception e)
            {
                Debug.LogError("Could not parse to FeatureCollection: " + e.Message);
                // Unlike the collection attempt, a failure here is rethrown, so it reaches the
                // catch in CheckValidity or the caller of ParseFile.
                throw;
            }
        }
        
        public static FeatureCollection ParseFile(string path, string datum, int utmZone)
        {
            
            var jsonText = File.ReadAllText(path);

            try
            {
                var geoJson = TryParseToFeatureCollection(jsonText);
                if (geoJson == null)
                {
                    geoJson = TryParseSingleToFeatureCollection(jsonText);
                }
                return geoJson;
            }
            catch (System.Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }
        
        private static ShapeType ParseShapeType(GeoJSON.Net.GeoJSONObjectType type)
        {
            switch (type)
            {
                case GeoJSON.Net.GeoJSONObjectType.LineString:
                    return ShapeType.PolyLine;
                case GeoJSON.Net.GeoJSONObjectType.MultiLineString:
                    return ShapeType.PolyLineM;
                case GeoJSON.Net.GeoJSONObjectType.Point:
                    return ShapeType.Point;
                case GeoJSON.Net.GeoJSONObjectType.MultiPoint:
                    return ShapeType.MultiPoint;
                case GeoJSON.Net.GeoJSONObjectType.Polygon:
                    return ShapeType.Polygon;
                case GeoJSON.Net.GeoJSONObjectType.MultiPolygon:
                    // Polygons and multi-polygons both map to Polygon, and multi-line strings map
                    // to PolyLineM. Any other GeoJSON type, such as a geometry collection, maps to
                    // NullShape.
                    return ShapeType.Polygon;
                default:
                    return ShapeType.NullShape;
            }
        }
    }
}
