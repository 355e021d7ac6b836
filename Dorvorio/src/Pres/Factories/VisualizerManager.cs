/*
 * Chooses which VisualizerFactory pool a map object's visualizer is taken from and returned to.
 * The choice depends on GeoType and, for polygons, DataType. GetVisualizer and ReturnVisualizer
 * apply the same rules, so the two must change together. Parse turns a render type string into a
 * PolygonRenderType with a fallback.
 */
using System;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MapObjects.GeoJson.Visualizers;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Shared.Models.GeoJson;
using UnityEngine;

namespace Dorvorio.Pres.Factories
{
    public static class VisualizerManager
    {
        /// <summary>
        /// Creates a visualizer for the drawn object.
        /// </summary>
        public static MapObjectVisualizer GetVisualizer(MapObject mapObject, Transform parent, ViewType viewMode)
        {
            // Uses the map object's own GeoType to choose the visualizer.
            return GetVisualizer(mapObject, mapObject.GeoType, parent);
        }
        
        /// <summary>
        /// ReturnVisualizer chooses the pool from vis.MapObject.GeoType, not from this type
        /// argument.
        /// </summary>
        public static MapObjectVisualizer GetVisualizer(MapObject mapObject, GeoType type, Transform parent)
        {
            switch (type)
            {
                case GeoType.Polygon:
                    // Surface polygons use the surface pool and all other polygons use the
                    // polygon pool. ReturnVisualizer applies the same rule, so an object goes back
                    // to the pool it came from.
                    if (mapObject.DataType == Shared.Models.Internal.DataManagement.DataType.Surface) return VisualizerFactory.GetSurfaceVisualizer(parent);
                    return VisualizerFactory.GetPolygonVisualizer(parent);
                case GeoType.Line:
                    return VisualizerFactory.GetLineVisualizer(parent);
                case GeoType.Point:
                    return VisualizerFactory.GetPointVisualizer(parent);
                default:
                    // Any GeoType other than Polygon, Line or Point throws.
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        public static void ReturnVisualizer(MapObjectVisualizer vis)
        {
            // vis.MapObject must be set. If an as-cast below yields null, OnReturned ignores it
            // and that visualizer is not pooled.
            switch (vis.MapObject.GeoType)
            {
                case GeoType.Polygon:
                    if (vis.MapObject.DataType == Shared.Models.Internal.DataManagement.DataType.Surface) VisualizerFactory.ReturnSurfaceVisualizer(vis as SurfaceVisualizer);
                    else VisualizerFactory.ReturnPolygonVisualizer(vis as PolygonVisualizer);
                    break;
                case GeoType.Line:
                    VisualizerFactory.ReturnLineVisualizer(vis as LineVisualizer);
                    break;
                case GeoType.Point:
                    VisualizerFactory.ReturnPointVisualizer(vis as PointVisualizer);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static PolygonRenderType Parse(string typeString)
        {
            // Matching ignores case, so "fill" gives Fill. An empty, null or unrecognized string
            // also falls back to Fill.
            if (typeString != string.Empty && Enum.TryParse(typeString, true, out PolygonRenderType mode)) return mode;
            else return PolygonRenderType.Fill;
        }
    }
}
