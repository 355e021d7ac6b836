using System;
using System.Collections.Generic;
using System.Linq;
using GeoJSON.Net;
using GeoJSON.Net.Geometry;
using Dorvorio.Pres.Utils;
using Mapbox.Utils;
using UnityEngine;

namespace Dorvorio.Pres.MapObjects.Geometry
{
    /// <summary>
    /// Wraps the geopraphical data of MapObjects.
    /// </summary>
    public class LatLonPolygon
    {
        private readonly Vector2d[] _vertices;
        /// <summary>
        /// Each vertex holds x = longitude and y = latitude. Bounding boxes and conversions rely on
        /// that order.
        /// </summary>
        public IEnumerable<Vector2d> Vertices => _vertices;
        
        /// <summary>
        /// Constructor from a vertex collection.
        /// </summary>
        /// <param name="vertices">A collection of 2D Vectors represnting the polygon vertices.</param>
        public LatLonPolygon(IEnumerable<Vector2d> vertices)
        {
            // Copied, so later changes to the source collection do not affect the polygon.
            _vertices = vertices.ToArray();
        }

        /// <summary>
        /// Constructor from a GeoJSON vertex collection.
        /// </summary>
        /// <param name="vertices">A collection of GeoJSON positions to use as vertices.</param>
        public LatLonPolygon(IEnumerable<IPosition> vertices)
        {
            // GeoJSON positions are swapped into (longitude, latitude) to match the x/y order used
            // throughout.
            _vertices = vertices.Select(x => new Vector2d(x.Longitude, x.Latitude)).ToArray();
        }

        /// <summary>
        /// Determines the bounding box of the polygon.
        /// </summary>
        /// <returns></returns>
        public Rect GetBoundingBox() => RectExtensions.CreateFrom(ToVector2s());

        /// <summary>
        /// Converts to collection of Unicty 2D Vectors.
        /// </summary>
        /// <returns>The collection of 2D Vectors.</returns>
        public IEnumerable<Vector2> ToVector2s() => Vertices.Select(x => new Vector2((float)x.x, (float)x.y));
        
        /// <summary>
        /// Converts the vertices to UTM coordinates.
        /// </summary>
        /// <param name="scaleFactor">The current world scale factor.</param>
        /// <returns>A collection of vertices in UTM coordinates.</returns>
        public Vector2[] ToUtm(float scaleFactor) => GeoConversions.LatLonToUtm(ToVector2s(), scaleFactor, "ED50").ToArray();

        /// <summary>
        /// Converts a <see cref="IGeometryObject">GeoJSON Geometry</see> to an array of <see cref="LatLonPolygon"/> objects.
        /// </summary>
        /// <param name="geometry">The geometry to convert from.</param>
        /// <returns>An arrray of LatLonPolygons.</returns>
        /// <exception cref="NotSupportedException">Thrown when the Geometry Type of the parameter is not supported.</exception>
        public static LatLonPolygon[] FromGeometry(IGeometryObject geometry)
        {
            switch (geometry.Type)
            {
            case GeoJSONObjectType.LineString:
                var lineString = geometry as LineString;
                // A LineString becomes one polygon with its points unchanged.
                return new[] { new LatLonPolygon(lineString.Coordinates) };
            case GeoJSONObjectType.MultiLineString:
                var linestrings = geometry as MultiLineString;
                // An empty MultiLineString yields an empty array, never null.
                if (linestrings.Coordinates.Count == 0) return new LatLonPolygon[0];
                return linestrings.Coordinates.Select(x => new LatLonPolygon(x.Coordinates)).ToArray();
            case GeoJSONObjectType.Polygon:
                var polygon = geometry as Polygon;
                // All rings are flattened into one vertex list. For a polygon with a hole, the
                // hole's points follow the outer ring's points.
                return new[] { new LatLonPolygon(polygon.Coordinates.SelectMany(x=>x.Coordinates)) };
            case GeoJSONObjectType.MultiPolygon:
                var polygons = geometry as MultiPolygon;
                if (polygons.Coordinates.Count == 0) return new LatLonPolygon[0];
                // One LatLonPolygon per member polygon, each with its own rings flattened in
                // order.
                return (polygons.Coordinates.Select(p => p.Coordinates.SelectMany(x=>x.Coordinates)).Select(coords => new LatLonPolygon(coords)).ToArray());
            // Other types not supported
            default:
                // Point, MultiPoint and GeometryCollection end up here and throw.
                throw new NotSupportedException($"No suitable conversion types for {geometry.Type}");
            }
        }
    }
}
