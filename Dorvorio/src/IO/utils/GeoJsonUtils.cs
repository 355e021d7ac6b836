/*
 * Static helpers that connect GeoJSON.Net geometry objects to the project's LatLonCoordinate and
 * Mapbox Vector2d types, plus two small text and file utilities. The geometry walkers switch on
 * the GeoJSON type and flatten nested coordinate arrays (lines, polygon rings, polygons) into one
 * sequence of positions. Later steps convert that sequence, average it through Centroid, or reduce
 * it to min/max corners. Parsing turns a type name or number plus a JSON string into a typed
 * geometry, and validity checking recurses through multi-geometries, collections and features.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GeoJSON.Net;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Dorvorio.Pres.Utils;
using Mapbox.Utils;
using Newtonsoft.Json;

namespace Dorvorio.IO.utils
{
    public static class GeoJsonUtils
    {
        /// <summary>
        /// File.Create replaces any existing file at path. Encoding.UTF8 makes the writer start the
        /// file with a byte order mark, and disposing the writer flushes and closes the underlying
        /// stream.
        /// </summary>
        public static void SerializeAsJson(string path, object toBeSerialized)
        {
            JsonSerializer serializer = new JsonSerializer();
            using (StreamWriter sw = new StreamWriter(File.Create(path), System.Text.Encoding.UTF8))
            {
                serializer.Serialize(sw, toBeSerialized);
            }
        }

        /// <summary>
        /// Encodes the text with the named encoding, converts those bytes to UTF-8 and decodes them
        /// again. Characters the source encoding cannot represent may not survive the round trip.
        /// GetEncoding throws for an unknown name.
        /// </summary>
        public static string StringEncodingConvert(string strText, string strSrcEncoding)
        {
            System.Text.Encoding srcEncoding = System.Text.Encoding.GetEncoding(strSrcEncoding);
            byte[] bytes = srcEncoding.GetBytes(strText);

            byte[] utf8Bytes = System.Text.Encoding.Convert(srcEncoding, System.Text.Encoding.UTF8, bytes);

            return System.Text.Encoding.UTF8.GetString(utf8Bytes);
        }

        // Gets all coordinates from geo, including inner points
        public static IEnumerable<LatLonCoordinate> GetCoordinates(this IGeometryObject geo)
        {
            // Each case flattens one more level of nesting per Multi type. Polygon rings include
            // holes, so interior ring points are returned as well. The result is a lazy Select, so
            // positions are converted only when the caller enumerates it. GeometryCollection and
            // any other type throw FormatException.
            switch (geo.Type)
            {
                case GeoJSONObjectType.Point:
                    return new[] {((Point) geo).Coordinates.ToLatLonCoordinate()};

                case GeoJSONObjectType.MultiPoint:
                {
                    var multiPoint = (MultiPoint) geo;
                    // A MultiPoint holds Point objects, so each one is unwrapped to its single
                    // position.
                    return GetLatLonCoordinates(multiPoint.Coordinates.Select(x => x.Coordinates));
                }

                case GeoJSONObjectType.LineString:
                    return GetLatLonCoordinates(((LineString) geo).Coordinates);

                case GeoJSONObjectType.MultiLineString:
                {
                    var multiLineString = (MultiLineString) geo;
                    return GetLatLonCoordinates(multiLineString.Coordinates.SelectMany(x => x.Coordinates));
                }

                case GeoJSONObjectType.Polygon:
                {
                    var polygon = (Polygon) geo;
                    return GetLatLonCoordinates(polygon.Coordinates.SelectMany(x => x.Coordinates));
                }

                case GeoJSONObjectType.MultiPolygon:
                {
                    var multiPolygon = (MultiPolygon) geo;
                    return GetLatLonCoordinates(multiPolygon.Coordinates.SelectMany(x => x.Coordinates)
                        .SelectMany(x => x.Coordinates));
                }
                default:
                    throw new FormatException($"{geo.Type} is not supported.");
            }
        }

        /// <summary>
        /// Latitude goes into x and longitude into y. GetMidPoint reads the centroid back in this
        /// same order.
        /// </summary>
        public static Vector2d ToVector2d(this IPosition coord)
        {
            return new Vector2d(coord.Latitude, coord.Longitude);
        }

        public static LatLonCoordinate ToLatLonCoordinate(this IPosition coordinate)
        {
            return new LatLonCoordinate(coordinate.Latitude, coordinate.Longitude);
        }

        private static IEnumerable<LatLonCoordinate> GetLatLonCoordinates(IEnumerable<IPosition> coordinates)
        {
            return coordinates.Select(x => x.ToLatLonCoordinate());
        }
        
        public static IEnumerable<IPosition> GetPositions(this IGeometryObject geo)
        {
            // Same flattening as GetCoordinates, but it yields raw positions and throws
            // NotSupportedException for unsupported types.
            switch (geo.Type)
            {
                case GeoJSONObjectType.Point:
                    var point = (Point) geo;
                    return new[] {point.Coordinates};

                case GeoJSONObjectType.MultiPoint:
                    var multiPoint = (MultiPoint) geo;
                    return multiPoint.Coordinates.Select(x => x.Coordinates);

                case GeoJSONObjectType.LineString:
                    return ((LineString) geo).Coordinates;

                case GeoJSONObjectType.MultiLineString:
                    var multiLineString = (MultiLineString) geo;
                    return multiLineString.Coordinates.SelectMany(x => x.Coordinates);

                case GeoJSONObjectType.Polygon:
                    var polygon = (Polygon) geo;
                    return polygon.Coordinates.SelectMany(x => x.Coordinates);

                case GeoJSONObjectType.MultiPolygon:
                    var multiPolygon = (MultiPolygon) geo;
                    return multiPolygon.Coordinates.SelectMany(x => x.Coordinates).SelectMany(x => x.Coordinates);
                default:
                    throw new NotSupportedException($"GetPositions for {geo.Type} is not supported");
            }
        }
        
        /// <summary>
        /// Unlike the other walkers, an unsupported type is not an error here: it yields (0, 0).
        /// </summary>
        public static LatLonCoordinate FindMidPointLatLonPosition(this IGeometryObject geo)
        {
            switch (geo.Type)
            {
                case GeoJSONObjectType.Point:
                    var point = (Point) geo;
                    // A single point is its own midpoint, so Centroid is skipped.
                    return GetMidPoint(point.Coordinates);

                case GeoJSONObjectType.MultiPoint:
                    var multiPoint = (MultiPoint) geo;
                    return GetMidPoint(multiPoint.Coordinates.Select(x => x.Coordinates));

                case GeoJSONObjectType.LineString:
                    return GetMidPoint(((LineString) geo).Coordinates);

                case GeoJSONObjectType.MultiLineString:
                    var multiLineString = (MultiLineString) geo;
                    return GetMidPoint(multiLineString.Coordinates.SelectMany(x => x.Coordinates));

                case GeoJSONObjectType.Polygon:
                    var polygon = (Polygon) geo;
                    return GetMidPoint(polygon.Coordinates.SelectMany(x => x.Coordinates));

                case GeoJSONObjectType.MultiPolygon:
                    var multiPolygon = (MultiPolygon) geo;
                    return GetMidPoint(multiPolygon.Coordinates.SelectMany(x => x.Coordinates)
                        .SelectMany(x => x.Coordinates));

                default:
                    return new LatLonCoordinate(0,0);
            }
        }

        private static LatLonCoordinate GetMidPoint(IPosition coordinate)
        {
            return new LatLonCoordinate(coordinate.Latitude, coordinate.Longitude);
        }

        private static LatLonCoordinate GetMidPoint(IEnumerable<IPosition> coordinates)
        {
            // Positions are materialized into a list of (latitude, longitude) vectors before
            // Centroid runs. For polygons, each ring's repeated closing position is part of that
            // list. centroid.x therefore maps back to latitude and centroid.y to longitude.
            var centroid = coordinates.Select(p => new Vector2d(p.Latitude, p.Longitude)).ToList().Centroid();
            return new LatLonCoordinate(centroid.x, centroid.y);
        }
        
        public static (LatLonCoordinate latLon, LatLonCoordinate lonLat) GetBboxCoordinates(IGeometryObject geo)
        {
            // Accepts only the geometry types GetPositions supports; others throw
            // NotSupportedException.
            return GetBboxCoordinates(GetPositions(geo));
        }

        public static (LatLonCoordinate latLon, LatLonCoordinate lonLat) GetBboxCoordinates(IEnumerable<IPosition> coordinates)
        {
            // The flattened sequence is lazy, so it is copied to an array once rather than
            // re-walked by each of the four Min/Max passes.
            var positions = coordinates as IPosition[] ?? coordinates.ToArray();
            // An empty geometry throws InvalidOperationException from Min.
            var minLat = positions.Select(p => p.Latitude).Min();
            var maxLat = positions.Select(p => p.Latitude).Max();
            
            var minLon = positions.Select(p => p.Longitude).Min();
            var maxLon = positions.Select(p => p.Longitude).Max();
            
            // The tuple holds the minimum corner and the maximum corner, whatever its element
            // names say. Example: positions (lat 10, lon 20) and (lat 5, lon 30) give (5, 20) and
            // (10, 30).
            return (new LatLonCoordinate(minLat, minLon), new LatLonCoordinate(maxLat, maxLon));
        } 

        public static bool IsValidGeometry(IGeometryObject geo)
        {
            // Points and multipoints are always valid. Line strings need two or more positions,
            // and every polygon ring must pass IsLinearRing. Multi-geometries, collections and
            // features recurse into their members, and an empty collection counts as valid because
            // All is true on no items.
            switch (geo.Type)
            {
                case GeoJSONObjectType.Point:
                case GeoJSONObjectType.MultiPoint:
                    return true;

                case GeoJSONObjectType.LineString:
                    return (geo as LineString).Coordinates.Count >= 2;

                case GeoJSONObjectType.MultiLineString:
                    return (geo as MultiLineString).Coordinates.All(IsValidGeometry);

                case GeoJSONObjectType.Polygon:
                    return !(geo as Polygon).Coordinates.Any(linearRing => !linearRing.IsLinearRing());

                case GeoJSONObjectType.MultiPolygon:
                    return (geo as MultiPolygon).Coordinates.All(IsValidGeometry);

                case GeoJSONObjectType.GeometryCollection:
                    return (geo as GeometryCollection).Geometries.All(IsValidGeometry);

                case GeoJSONObjectType.Feature:
                    return IsValidGeometry((geo as Feature).Geometry);

                case GeoJSONObjectType.FeatureCollection:
                    return (geo as FeatureCollection).Features.All(f => IsValidGeometry(f.Geometry));

                default:
                    // Any other type, including unknown enum values, is rejected by throwing.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static GeoJSONObjectType TryParseType(string type)
        {
            // A numeric string is cast straight to the enum, so integers with no defined member
            // are accepted unchecked.
            if (int.TryParse(type, out var intType))
            {
                return (GeoJSONObjectType) intType;
            }

            // Names go through Enum.Parse, which is case-sensitive and throws ArgumentException
            // for an unknown name.
            return (GeoJSONObjectType) Enum.Parse(typeof(GeoJSONObjectType), type);
        }

        public static IGeometryObject Parse(GeoJSONObjectType type, string geoString)
        {
            // Only the six simple geometry types are handled. The JSON must fit the class chosen
            // by type, not by the string's own type field.
            switch (type)
            {
                case GeoJSONObjectType.Point:
                    return JsonConvert.DeserializeObject<Point>(geoString);

                case GeoJSONObjectType.MultiPoint:
                    return JsonConvert.DeserializeObject<MultiPoint>(geoString);

                case GeoJSONObjectType.LineString:
                    return JsonConvert.DeserializeObject<LineString>(geoString);

                case GeoJSONObjectType.MultiLineString:
                    return JsonConvert.DeserializeObject<MultiLineString>(geoString);

                case GeoJSONObjectType.Polygon:
                    return JsonConvert.DeserializeObject<Polygon>(geoString);

                case GeoJSONObjectType.MultiPolygon:
                    return JsonConvert.DeserializeObject<MultiPolygon>(geoString);
                
                default:
                    // GeometryCollection, Feature and FeatureCollection end here.
                    throw new NotImplementedException("geoString doesn't match any supported geo-types");
            }
        }

        public static Feature CreateAndAddBoundingBox(this Feature f, IGeometryObject geo)
        {
            // The box comes from geo, which need not be the feature's own geometry.
            var bbox = GetBboxCoordinates(geo);
            var bounds = new Vector2dBounds(bbox.latLon.ToVector2D(),bbox.lonLat.ToVector2D());
            // The feature is changed in place and also returned, so the call can be chained.
            f.BoundingBoxes = bounds.ToArray();
            
            return f;
        }
        
    }

   
}
