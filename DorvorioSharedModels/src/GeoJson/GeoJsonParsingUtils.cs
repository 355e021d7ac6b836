using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GeoJSON.Net;
using GeoJSON.Net.Geometry;
using Newtonsoft.Json.Linq;

namespace Dorvorio.Shared.Models.GeoJson
{
    /// <summary>
    /// Helpers for reading GeoJSON feature properties and for building geometries from parsed
    /// coordinate parts. A part is a list of [x, y] pairs, x being longitude and y latitude.
    /// </summary>
    public static class GeoJsonParsingUtils
    {
        /// <summary>
        /// Null becomes an empty string; anything else is its text.
        /// </summary>
        public static string TryParseString(object value)
        {
            return value == null ? string.Empty : value.ToString();
        }

        /// <summary>
        /// Null gives an empty array, a single value an array of one, and a list (a JSON array) the
        /// text of each item, null items as empty strings.
        /// </summary>
        public static string[] TryParseStringArray(object value)
        {
            switch (value)
            {
                case null:
                    return new string[0];
                case string[] strings:
                    return strings;
                case string text:
                    return new[] { text };
                case IEnumerable items:
                    return items.Cast<object>().Select(item => TryParseString(item is JValue v ? v.Value : item)).ToArray();
                default:
                    return new[] { value.ToString() };
            }
        }

        /// <summary>
        /// A Polygon is returned as it is, a MultiPolygon gives its first polygon and a LineString
        /// becomes the outer ring of a polygon. Any other geometry throws ArgumentException.
        /// </summary>
        public static Polygon ToPolygon(this IGeometryObject geometry)
        {
            switch (geometry)
            {
                case Polygon polygon:
                    return polygon;
                case MultiPolygon multiPolygon when multiPolygon.Coordinates.Count > 0:
                    return multiPolygon.Coordinates[0];
                case LineString lineString:
                    return new Polygon(new[] { lineString });
                default:
                    throw new ArgumentException($"A {geometry?.Type.ToString() ?? "missing geometry"} cannot be read as a Polygon.");
            }
        }

        /// <summary>
        /// A Polygon becomes a MultiPolygon of one; a MultiPolygon is returned as it is. Any other
        /// geometry throws ArgumentException.
        /// </summary>
        public static MultiPolygon ToMultiPolygon(this IGeometryObject geometry)
        {
            switch (geometry)
            {
                case MultiPolygon multiPolygon:
                    return multiPolygon;
                case Polygon polygon:
                    return new MultiPolygon(new[] { polygon });
                default:
                    throw new ArgumentException($"A {geometry?.Type.ToString() ?? "missing geometry"} cannot be read as a MultiPolygon.");
            }
        }

        /// <summary>
        /// Points and lines keep their kind, polygons are Polygon, and no geometry or a collection
        /// is None.
        /// </summary>
        public static GeoType GetGeoType(IGeometryObject geometry)
        {
            switch (geometry?.Type)
            {
                case GeoJSONObjectType.Point:
                case GeoJSONObjectType.MultiPoint:
                    return GeoType.Point;
                case GeoJSONObjectType.LineString:
                case GeoJSONObjectType.MultiLineString:
                    return GeoType.Line;
                case GeoJSONObjectType.Polygon:
                case GeoJSONObjectType.MultiPolygon:
                    return GeoType.Polygon;
                default:
                    return GeoType.None;
            }
        }

        /// <summary>
        /// The first position of the first part.
        /// </summary>
        public static Point ParsePoint(IList<double[][]> parts)
        {
            return new Point(ToPosition(parts[0][0]));
        }

        /// <summary>
        /// Every position of every part, each as a point.
        /// </summary>
        public static MultiPoint ParseMultiPoint(IList<double[][]> parts)
        {
            return new MultiPoint(parts.SelectMany(part => part).Select(xy => new Point(ToPosition(xy))));
        }

        /// <summary>
        /// The first part as a line.
        /// </summary>
        public static LineString ParseLineString(IList<double[][]> parts)
        {
            return ToLineString(parts[0]);
        }

        public static MultiLineString ParseMultiLineString(IList<double[][]> parts)
        {
            return new MultiLineString(parts.Select(ToLineString));
        }

        /// <summary>
        /// All parts as the rings of one polygon: the outer ring first, then its holes.
        /// </summary>
        public static Polygon ParsePolygon(IList<double[][]> parts)
        {
            return new Polygon(parts.Select(ToLineString));
        }

        /// <summary>
        /// Each part as a polygon of its own.
        /// </summary>
        public static MultiPolygon ParseMultiPolygon(IList<double[][]> parts)
        {
            return new MultiPolygon(parts.Select(part => new Polygon(new[] { ToLineString(part) })));
        }

        private static LineString ToLineString(double[][] part)
        {
            return new LineString(part.Select(ToPosition));
        }

        private static IPosition ToPosition(double[] xy)
        {
            return xy.Length > 2 ? new Position(xy[1], xy[0], xy[2]) : new Position(xy[1], xy[0]);
        }
    }
}
