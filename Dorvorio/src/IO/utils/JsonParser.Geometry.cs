/*
 * Turns lists of JSON coordinate arrays into GeoJSON.Net geometries, reading each pair as
 * longitude then latitude.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GeoJSON.Net.Geometry;
using Newtonsoft.Json.Linq;

namespace Dorvorio.IO.utils {
    public static partial class JsonParser {
        /// <summary>
        /// Point from the first coordinate pair (x then y, as in ParsePolygon).
        /// </summary>
        private static Point ParsePoint(List<JArray> value) {
            // First throws on an empty list, and any pairs after the first are ignored.
            return new Point(ToPosition(value.First()));
        }

        private static MultiPoint ParseMultiPoint(List<JArray> value) {
            return new MultiPoint(value.Select(position => new Point(ToPosition(position))).ToList());
        }

        private static LineString ParseLineString(List<JArray> value) {
            return new LineString(value.Select(ToPosition).ToList());
        }

        private static Position ToPosition(JArray position) {
            // Index 1 is latitude and index 0 is longitude, so [5, 60] gives latitude 60 and
            // longitude 5. Extra entries are ignored, and numbers are parsed with the current
            // culture.
            double latitude  = double.Parse(position[1].ToString(), NumberStyles.Any);
            double longitude = double.Parse(position[0].ToString(), NumberStyles.Any);
            return new Position(latitude, longitude);
        }
    }
}
