/*
 * Describes a ruler centered on one map position with a list of radius segment lengths, and
 * converts it to and from a JSON-friendly form and from a GeoJSON Point feature. The DTO wraps the
 * position in Vector2DJson and passes the segment array through unchanged. ParseFeature reads the
 * point coordinates, the "Name" property and the segments stored as JSON text under
 * RadiusSegmentsKey.
 */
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
    public class RadiusRulerData
    {
        public string Name;
        public Vector2d Position;
        public double[] RadiusSegments;
    }

    public class RadiusRulerDataDto : ISerializable<RadiusRulerData>
    {
        public string Name;
        public Vector2DJson Position;
        public double[] RadiusSegments;
        
        /// <summary>
        /// The property key that ParseFeature reads the segment list from.
        /// </summary>
        public const string RadiusSegmentsKey = "RadiusSegments";
        
        [JsonConstructor] public RadiusRulerDataDto() { }
        
        public RadiusRulerDataDto(RadiusRulerData data)
        {
            Name = data.Name;
            Position = new Vector2DJson(data.Position);
            // The array reference is shared, not copied, between the data and the DTO;
            // ToNiceObject does the same in the other direction.
            RadiusSegments = data.RadiusSegments;
        }

        public RadiusRulerData ToNiceObject()
        {
            Vector2d vec = Position.ToNiceObject();
            return new RadiusRulerData
            {
                Name = Name,
                Position = vec,
                RadiusSegments = RadiusSegments

            };
        }
        
        /// <summary>
        /// The segment property's text is parsed as a JSON number array, so "[100, 250.5]" gives
        /// two segments, 100 and 250.5. A geometry that is not a Point yields null and throws when
        /// its coordinates are read.
        /// </summary>
        public static RadiusRulerData ParseFeature(Feature feature)
        {
            var point = feature.Geometry as Point;
            var props = feature.Properties;

            return new RadiusRulerData
            {
                Name = props["Name"].ToString(),
                Position = point.Coordinates.ToVector2d(),
                RadiusSegments = JsonConvert.DeserializeObject<double[]>(props[RadiusSegmentsKey].ToString())
            };
        }
    }
}
