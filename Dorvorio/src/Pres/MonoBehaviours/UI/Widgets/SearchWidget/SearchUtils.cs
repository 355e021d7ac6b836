/*
 * Provides the search result record and helpers that turn search hits into world-space areas for
 * the camera. The BoundsAround overloads take geographic input, either a GeoJSON geometry or
 * lat/lon bounds, and convert its south-west and north-east corners through the map manager into a
 * Rect on the world X/Z plane. GetEstimatedSize gives a fallback size for each GeoJSON geometry
 * type name.
 */
using System;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.IO.utils;
using Mapbox.Utils;
using UnityEngine;
using GeoJSON.Net.Geometry;
using Dorvorio.Pres.Utils;

namespace Dorvorio.Pres.MonoBehaviours.UI.Widgets.SearchWidget
{
    /// <summary>
    /// Holds one search hit: its display label, its data type and the world-space area that covers
    /// it.
    /// </summary>
    public class SearchResult
    {
        public string Label { get; }
        public DataType Type { get; }
        public Rect Coordinate { get; }

        public SearchResult(string label, DataType type, Rect coordinate)
        {
            Label = label;
            Type = type;
            Coordinate = coordinate;
        }
    }
    
    public static class SearchUtils
    {
        /// <summary>
        /// Estimate the size of a specific source when zooming in on it
        /// </summary>
        /// <param name="source"></param>
        /// <returns>The estimated size</returns>
        public static float GetEstimatedSize(string source)
        {
            // Unknown type names fall to the default case and return 0.
            switch (source)
            {
                case "LineString":
                    return 5;
                case "Point":
                    return 0.6f;
                case "Polygon":
                    return 3f;
                default:
                    return 0;
            }
        }
        
        /// <summary>
        /// Takes the minimum and maximum longitude and latitude of all coordinates; LINQ Min and
        /// Max throw on an empty coordinate sequence.
        /// </summary>
        public static Rect BoundsAround(IGeometryObject points)
        {
            var coordinates = points.GetCoordinates();
            var minX = coordinates.Min(p => p.Longitude);
            var maxX = coordinates.Max(p => p.Longitude);
            var minY = coordinates.Min(p => p.Latitude);
            var maxY = coordinates.Max(p => p.Latitude);
            // Vector2d is built latitude first, so (minY, minX) is the south-west corner and
            // (maxY, maxX) the north-east one.
            var min = MapManager.Instance.GeoToWorldPosition(new Vector2d(minY, minX));
            var max = MapManager.Instance.GeoToWorldPosition(new Vector2d(maxY, maxX));
            // Uses world x and z, because the map lies on the horizontal plane, and returns the
            // rect between the two corners.
            return Rect.MinMaxRect(min.x, min.z, max.x, max.z);
        }

        public static Rect BoundsAround(Vector2dBounds points)
        {
            // South pairs with West and North with East, latitude first; MinMaxRect expects min ≤ max, so the
            // order matters.
            var min = MapManager.Instance.GeoToWorldPosition(new Vector2d(points.South, points.West));
            var max = MapManager.Instance.GeoToWorldPosition(new Vector2d(points.North, points.East));
            return Rect.MinMaxRect(min.x, min.z, max.x, max.z);
        }
    }
}
