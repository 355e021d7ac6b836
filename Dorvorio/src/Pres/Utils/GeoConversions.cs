using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util.GeographicConversions;
using Dorvorio.Shared.Models.GeoJson;
using GeoJSON.Net.Geometry;
using Mapbox.Unity.Utilities;
using Mapbox.Utils;
using UnityEngine;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// Conversions between latitude/longitude, UTM and the world positions of the map and the 3D
    /// view. UTM work is done by DotSpatialGeographicConversions on the datum given, ED50 when
    /// none is. Geo Vector2d values hold latitude in x and longitude in y.
    /// </summary>
    public static class GeoConversions
    {
        private const string DefaultDatum = "ED50";

        public static int GetUtmZone(double latitude, double longitude) =>
            CoordinateSharpGeographicConversions.Create().GetUtmZone(latitude, longitude);

        /// <summary>
        /// UTM easting in x and northing in y, multiplied by scaleFactor. The zone is the one the
        /// position lies in (see GetUtmZone).
        /// </summary>
        public static Vector2d LatLonToUtm(double latitude, double longitude, float scaleFactor, string datum)
        {
            var utm = DotSpatialGeographicConversions.CreateWithDatum(datum).LatLonToUtm(latitude, longitude);
            return new Vector2d(utm.Latitude * scaleFactor, utm.Longitude * scaleFactor);
        }

        /// <summary>
        /// Points given as (longitude, latitude) to (easting, northing), multiplied by scaleFactor.
        /// </summary>
        public static IEnumerable<Vector2> LatLonToUtm(IEnumerable<Vector2> lonLatPoints, float scaleFactor, string datum)
        {
            var positions = lonLatPoints.Select(p => (IPosition)new Position(p.y, p.x)).ToArray();
            return DotSpatialGeographicConversions.CreateWithDatum(datum).LatLonToUtm(positions)
                .Select(u => new Vector2((float)(u.Latitude * scaleFactor), (float)(u.Longitude * scaleFactor)));
        }

        public static UtmCoordinate LatLonToUtmCoordinate(double latitude, double longitude, double altitude)
        {
            var utm = DotSpatialGeographicConversions.CreateWithDatum(DefaultDatum).LatLonToUtm(latitude, longitude);
            return new UtmCoordinate(utm.Latitude, utm.Longitude, altitude, GetUtmZone(latitude, longitude));
        }

        /// <summary>UTM easting and northing in metres to (latitude, longitude).</summary>
        public static Vector2d UtmToLatLon(double easting, double northing, int utmZone, string datum = DefaultDatum)
        {
            var latLon = DotSpatialGeographicConversions.CreateWithDatum(datum).UtmToLatLon(easting, northing, utmZone);
            return new Vector2d(latLon.Latitude, latLon.Longitude);
        }

        /// <summary>
        /// Positions holding easting in Latitude and northing in Longitude to latitude/longitude
        /// positions, one per input and in the same order.
        /// </summary>
        public static IPosition[] UtmToLatLon(IPosition[] utmPositions, int utmZone) =>
            DotSpatialGeographicConversions.CreateWithDatum(DefaultDatum).UtmToLatLon(utmPositions, utmZone);

        /// <summary>
        /// A UTM point (x east, y north, z height) to its place in the 3D view: scaled by
        /// ContentManager.Content3DScale, with the height on the world y axis.
        /// </summary>
        public static Vector3 UtmToWorldPosition(Vector3 utmPoint) =>
            utmPoint.ScaledTo(ContentManager.Content3DScale).ToVector3xzy();

        /// <summary>A latitude/longitude to its world position on the 2D map.</summary>
        public static Vector3 LatLonToMercatorMapbox(LatLonCoordinate latLon) =>
            MapManager.Instance.GeoToWorldPosition(latLon.ToVector2D());

        /// <summary>Points given as (longitude, latitude) to their world x/z on the 2D map.</summary>
        public static Vector2[] LatLonToMercatorMapbox(Vector2[] lonLatPoints) =>
            lonLatPoints.Select(p => MapManager.Instance.GeoToWorldPosition(new Vector2d(p.y, p.x)).ToVector2xz()).ToArray();

        /// <summary>A point given as (longitude, latitude) to its screen position in the camera.</summary>
        public static Vector2 LatLonToScreenPos(Vector2 lonLat, Camera camera) =>
            camera.WorldToScreenPoint(MapManager.Instance.GeoToWorldPosition(new Vector2d(lonLat.y, lonLat.x)));

        /// <summary>The middle of the points' bounding rect, on the ground plane (x, 0, y).</summary>
        public static Vector3 GetMidpointPosition(Vector2[] points) =>
            RectExtensions.CreateFrom(points).center.ToVector3xz();
    }
}
