// Stand-in for the Mapbox Unity SDK: Mapbox.Unity.Utilities conversions (Web Mercator, tiles, globe)
// and the vector extensions.
using System;
using Mapbox.Utils;
using UnityEngine;

namespace Mapbox.Unity.Utilities
{
    public static class Conversions
    {
        /// <summary>WGS84 equatorial radius in metres, the Web Mercator sphere.</summary>
        public const double EarthRadius = 6378137d;

        /// <summary>Half the Web Mercator world width in metres.</summary>
        public const double OriginShift = Math.PI * EarthRadius;

        /// <summary>Latitude/longitude (x = lat, y = lon) to Web Mercator metres (x east, y north).</summary>
        public static Vector2d LatLonToMeters(Vector2d latLon) => LatLonToMeters(latLon.x, latLon.y);

        public static Vector2d LatLonToMeters(double lat, double lon)
        {
            var mx = lon * OriginShift / 180d;
            var my = Math.Log(Math.Tan((90d + lat) * Math.PI / 360d)) / (Math.PI / 180d);
            my = my * OriginShift / 180d;
            return new Vector2d(mx, my);
        }

        /// <summary>Web Mercator metres back to latitude/longitude (x = lat, y = lon).</summary>
        public static Vector2d MetersToLatLon(Vector2d meters)
        {
            var lon = meters.x / OriginShift * 180d;
            var lat = meters.y / OriginShift * 180d;
            lat = 180d / Math.PI * (2d * Math.Atan(Math.Exp(lat * Math.PI / 180d)) - Math.PI / 2d);
            return new Vector2d(lat, lon);
        }

        /// <summary>Width in metres of one tile at a zoom level.</summary>
        public static double TileSizeInMeters(double zoom) => 2d * OriginShift / Math.Pow(2d, zoom);

        /// <summary>
        /// World position (x east, z north) of a geo position, relative to a reference point in Mercator
        /// metres and scaled by world units per metre.
        /// </summary>
        public static Vector3 GeoToWorldPosition(Vector2d latLon, Vector2d refPointMeters, float scale = 1f)
        {
            var offset = (LatLonToMeters(latLon) - refPointMeters) * scale;
            return new Vector3((float)offset.x, 0f, (float)offset.y);
        }

        /// <summary>Inverse of GeoToWorldPosition: a world position (x, z) to latitude/longitude.</summary>
        public static Vector2d WorldToGeoPosition(Vector3 position, Vector2d refPointMeters, float scale = 1f)
        {
            var meters = new Vector2d(position.x / (double)scale, position.z / (double)scale) + refPointMeters;
            return MetersToLatLon(meters);
        }

        /// <summary>
        /// Point on a sphere of the radius centred on the origin: y up through the north pole, longitude 0
        /// on +x, longitude 90 east on +z.
        /// </summary>
        public static Vector3 GeoToWorldGlobePosition(this Vector2d latLon, float radius)
        {
            var lat = latLon.x * Math.PI / 180d;
            var lon = latLon.y * Math.PI / 180d;
            return new Vector3(
                (float)(radius * Math.Cos(lat) * Math.Cos(lon)),
                (float)(radius * Math.Sin(lat)),
                (float)(radius * Math.Cos(lat) * Math.Sin(lon)));
        }

        /// <summary>Latitude/longitude of a point on the sphere of the radius (inverse of GeoToWorldGlobePosition).</summary>
        public static Vector2d GeoFromGlobePosition(Vector3 point, float radius)
        {
            var lat = Math.Asin(Math.Max(-1d, Math.Min(1d, point.y / (double)radius)));
            var lon = Math.Atan2(point.z, point.x);
            return new Vector2d(lat * 180d / Math.PI, lon * 180d / Math.PI);
        }
    }

    public static class VectorExtensions
    {
        /// <summary>The x and z of a world position as a Vector2.</summary>
        public static Vector2 ToVector2xz(this Vector3 v) => new Vector2(v.x, v.z);

        /// <summary>A Vector2 laid on the ground plane: x stays x, y becomes z.</summary>
        public static Vector3 ToVector3xz(this Vector2 v) => new Vector3(v.x, 0f, v.y);
    }
}
