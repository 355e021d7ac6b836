/*
 * Converts positions between latitude/longitude and UTM easting/northing with CoordinateSharp, and
 * computes a UTM zone number from a location. UTM results are stored in GeoJSON Position objects,
 * with easting in the Latitude slot and northing in the Longitude slot. The reverse conversions
 * read them back from the same slots. Create hands out one shared instance, but the public
 * constructor still allows separate ones.
 */
using CoordinateSharp;
using GeoJSON.Net.Geometry;

namespace Dorvorio.Core.Util.GeographicConversions
{
    public class CoordinateSharpGeographicConversions : ICoordinateConverter
    {
        private static CoordinateSharpGeographicConversions _conversions;
        /// <summary>
        /// Latitude band letter passed to every UTM-to-lat/lon conversion. The same band is used
        /// whatever point is being converted.
        /// </summary>
        private readonly string _latz = "N";

        public CoordinateSharpGeographicConversions()
        {
        }

        public static CoordinateSharpGeographicConversions Create()
        {
            // Builds the shared instance on the first call and returns that same object on every
            // later call.
            if (_conversions == null)
            {
                _conversions = new CoordinateSharpGeographicConversions();
            }

            return _conversions;
        }

        public IPosition[] LatLonToUtm(IPosition[] points)
        {
            var utmPoints = new IPosition[points.Length];
            for (var i = 0; i < points.Length; i++)
            {
                var latLongCoordinate = points[i];
                // CoordinateSharp derives the UTM zone from the coordinate itself, and only
                // easting and northing are kept, so the zone is not part of the result.
                var coordinateClass = new Coordinate(latLongCoordinate.Latitude, latLongCoordinate.Longitude);
                var utmX = coordinateClass.UTM.Easting;
                var utmY = coordinateClass.UTM.Northing;
                utmPoints[i] = new Position(utmX, utmY);
            }

            return utmPoints;
        }

        public IPosition LatLonToUtm(IPosition point)
        {
            var coordinateClass = new Coordinate(point.Latitude, point.Longitude);
            var utmX = coordinateClass.UTM.Easting;
            var utmY = coordinateClass.UTM.Northing;
            return new Position(utmX, utmY);
        }

        public IPosition[] UtmToLatLon(IPosition[] points, int zone)
        {
            var latLongPoints = new IPosition[points.Length];
            for (var i = 0; i < points.Length; i++)
            {
                var utmPoint = points[i];
                // Reads easting from Latitude and northing from Longitude, matching how
                // LatLonToUtm stores them. The zone comes from the caller.
                var utm = new UniversalTransverseMercator(_latz, zone, utmPoint.Latitude, utmPoint.Longitude);
                var latLongCoordinate = UniversalTransverseMercator.ConvertUTMtoLatLong(utm);
                latLongPoints[i] = new Position(latLongCoordinate.Latitude.DecimalDegree,
                    latLongCoordinate.Longitude.DecimalDegree);
            }

            return latLongPoints;
        }

        public IPosition UtmToLatLon(IPosition point, int zone)
        {
            var utm = new UniversalTransverseMercator(_latz, zone, point.Latitude, point.Longitude);
            var latLongCoordinate = UniversalTransverseMercator.ConvertUTMtoLatLong(utm);
            return new Position(latLongCoordinate.Latitude.DecimalDegree, latLongCoordinate.Longitude.DecimalDegree);
        }

        public int GetUtmZone(double latitude, double longitude)
        {
            // Wraps the longitude into the range -180 to 180 before dividing it into 6-degree
            // zones. Longitude 190 becomes -170, which gives floor(10 / 6) + 1 = zone 2.
            var lonZone = longitude + 180 - System.Math.Floor((longitude + 180.0) / 360) * 360 - 180;
            var zone = (int) System.Math.Floor((lonZone + 180) / 6) + 1;

            // Between 56° and 64° N, longitudes 0 to 24 map to zones 31 to 34, with zone 31 covering
            // 0 to 3 and zone 32 widened to 3 to 12. Longitude 4 therefore gives 32, where the
            // formula gives 31.
            if (latitude >= 56.0 && latitude < 64.0)
            {
                if (lonZone >= 0 && lonZone < 3)
                    zone = 31;
                if (lonZone >= 3 && lonZone <= 12)
                    zone = 32;
                if (lonZone > 12 && lonZone <= 18) 
                    zone = 33;
                if (lonZone > 18 && lonZone <= 24)
                    zone = 34;
            }

            // Above latitude 72 and below 84, only the odd zones 31, 33, 35 and 37 cover
            // longitudes 0 to 42. Longitude 10 at latitude 78 gives 33, where the formula gives
            // 32.
            if (latitude > 72.0 && latitude < 84.0)
            {
                if (lonZone >= 0 && lonZone < 9) 
                    zone = 31;
                else if (lonZone >= 9 && lonZone < 21)
                    zone = 33;
                else if (lonZone >= 21 && lonZone < 33)
                    zone = 35;
                else if (lonZone >= 33 && lonZone < 42)
                    zone = 37;
            }

            return zone;
        }
    }
}
