/*
 * Describes a named ruler path of double-precision map positions and converts it to and from a
 * JSON-friendly form and from a GeoJSON feature. LinearRulerDataDto wraps each position in
 * Vector2DJson for storage and unwraps them again in ToNiceObject, keeping the order of the
 * points. ParseFeature builds the same data directly from a LineString feature and its "Name"
 * property.
 */
using System.Collections.Generic;
using System.Linq;
using GeoJSON.Net;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Dorvorio.IO.Serialization;
using Dorvorio.IO.utils;
using Dorvorio.IO.ValueStorage;
using Dorvorio.Pres.Utils.Collections;
using Mapbox.Unity.Utilities;
using Mapbox.Utils;
using Newtonsoft.Json;
using UnityEngine;

namespace Dorvorio.Models.ApplicationSettings.Tools
{
    public class LinearRulerData
    {
        public string Name;
        public Vector2d[] Positions;
    }

    public class LinearRulerDataDto : ISerializable<LinearRulerData>
    {
        public string Name;
        public Vector2DJson[] Positions;
        
        [JsonConstructor] public LinearRulerDataDto() { }
        
        public LinearRulerDataDto(LinearRulerData data)
        {
            Name = data.Name;
            Positions = data.Positions.Select(p => new Vector2DJson(p)).ToArray();
        }

        public LinearRulerData ToNiceObject()
        {
            return new LinearRulerData
            {
                Name = Name,
                Positions = Positions.Select(p => p.ToNiceObject()).ToArray()
            };
        }

        /// <summary>
        /// Shared by every ParseFeature call; it is cleared first and copied out with ToArray, so
        /// the returned data never holds this list.
        /// </summary>
        private static readonly List<Vector2d>
            _ptCache = new List<Vector2d>(); // Refill to reduce garbage production

        public static LinearRulerData ParseFeature(Feature feature)
        {
            _ptCache.Clear();
            // A geometry that is not a LineString yields null here, and the loop then throws when
            // it reads Coordinates.
            var linestring = feature.Geometry as LineString;
            // Stops one short of the count, so the final coordinate is dropped: a LineString of 4
            // coordinates gives 3 positions.
            for (int i = 0; i < linestring.Coordinates.Count - 1; i++)
            {
                IPosition pos = linestring.Coordinates[i];
                _ptCache.Add(pos.ToVector2d());
            }

            return new LinearRulerData
            {
                Name = feature.Properties["Name"].ToString(),
                Positions = _ptCache.ToArray()
            };
        }
    }
}
