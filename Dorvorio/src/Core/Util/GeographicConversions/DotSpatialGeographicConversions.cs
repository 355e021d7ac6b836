/*
 * Reprojects points between a geographic datum and UTM using DotSpatial projections built from
 * EPSG codes. CreateWithDatum keeps one shared instance and rebuilds it when a different datum is
 * requested. The lat/lon projection, the current datum and the UTM projection live in static
 * fields, so every instance shares and overwrites them. Lat/lon-to-UTM methods pick each point's
 * zone with GetUtmZone, while UTM-to-lat/lon methods take the zone from the caller. UTM positions
 * carry easting in Latitude and northing in Longitude.
 */
using System;
using System.Linq;
using DotSpatial.Projections;
using GeoJSON.Net.Geometry;

namespace Dorvorio.Core.Util.GeographicConversions
{
    public class DotSpatialGeographicConversions : ICoordinateConverter
    {
        private static ProjectionInfo _srcLatLon;
        private static ProjectionInfo _srcUtm;
        private static DotSpatialGeographicConversions _conversions;
        private static string _currentDatum = string.Empty;
        /// <summary>
        /// Datum names the constructor recognises. Any other name leaves the lat/lon projection and
        /// the current datum as they were.
        /// </summary>
        public static readonly string[] SupportedDatum = {"ED50", "WGS84"};
        private const int EPSG_ED50_CODE = 4230;
        private const int EPSG_WGS84_CODE = 4326;
        /// <summary>
        /// UTM EPSG codes are formed by appending the zone number to this prefix, so zone 31 gives
        /// code 23031.
        /// </summary>
        private string EpsgUtmAuthCode = "230";

        private DotSpatialGeographicConversions(string datum)
        {
            // Upper-casing makes "ed50" and "ED50" select the same EPSG code.
            datum = datum.ToUpper();
            switch (datum)
            {
                case "ED50":
                    _srcLatLon = ProjectionInfo.FromEpsgCode(EPSG_ED50_CODE);
                    _currentDatum = datum;
                    break;
                case "WGS84":
                    _srcLatLon = ProjectionInfo.FromEpsgCode(EPSG_WGS84_CODE);
                    _currentDatum = datum;
                    break;
            }
        }

        public static DotSpatialGeographicConversions CreateWithDatum(string datum)
        {
            if (_conversions == null)
            {
                _conversions = new DotSpatialGeographicConversions(datum);
            }
            // Compares against the upper-cased request, so asking for a different datum replaces
            // the cached instance and its static lat/lon projection.
            if (!_conversions.CurrentDatum.Equals(datum.ToUpper()))
            {
                _conversions = new DotSpatialGeographicConversions(datum);
            }

            return _conversions;
        }

        public string CurrentDatum => _currentDatum;

        public double[][] LatLonToUtm(double[][] latLongArray)
        {
            // Row 0 holds longitudes and row 1 latitudes, both of the same length. The result uses
            // the same layout, with eastings in row 0 and northings in row 1.
            var count = latLongArray[0].Length;
            double[] listX = new double[count];
            double[] listY = new double[count];
            double[] height = new double[count];
            // Starting at -1 forces a projection to be built for the first point, because
            // GetUtmZone never returns a negative zone. Later points rebuild it only when the zone
            // changes.
            var lastZone = -1;

            for (var i = 0; i < count; i++)
            {
                var latitude = latLongArray[1][i];
                var longitude = latLongArray[0][i];

                var zone = GetUtmZone(latitude, longitude);
                if (zone != lastZone)
                {
                    lastZone = zone;
                    var zoneString = lastZone.ToString();
                    _srcUtm = ProjectionInfo.FromEpsgCode(Convert.ToInt32(EpsgUtmAuthCode + zoneString));
                }

                var xy = new[] {latLongArray[0][i], latLongArray[1][i]};
                // Reprojects just this one point in place, so xy then holds its easting and
                // northing.
                Reproject.ReprojectPoints(xy, height, _srcLatLon, _srcUtm, 0, 1);
                listX[i] = xy[0];
                listY[i] = xy[1];
            }

            return new[] {listX, listY};
        }

        public IPosition LatLonToUtm(IPosition point)
        {
            // Wraps the single point in an array so it follows the same zone-selection path as the
            // batch overload.
            IPosition[] points = new IPosition[1];
            points[0] = point;
            return LatLonToUtm(points)[0];
        }

        public IPosition LatLonToUtm(double latitude, double longitude)
        {
            // GeoJSON Position takes latitude first, so this builds an ordinary lat/lon point
            // before converting it.
            IPosition position = new Position(latitude, longitude);
            return LatLonToUtm(position);
        }

        public IPosition[] LatLonToUtm(IPosition[] points)
        {
            var utmArray = new IPosition[points.Length];
            var lastZone = -1;
            for (var i = 0; i < utmArray.Length; i++)
            {
                var point = points[i];

                var zone = GetUtmZone(point.Latitude, point.Longitude);
                if (zone != lastZone)
                {
                    lastZone = zone;
                    var zoneString = lastZone.ToString();
                    _srcUtm = ProjectionInfo.FromEpsgCode(Convert.ToInt32(EpsgUtmAuthCode + zoneString));
                }

                // DotSpatial expects x before y, so longitude comes before latitude. A missing
                // altitude becomes 0, and the reprojected height becomes the result's altitude.
                var xy = new[] {point.Longitude, point.Latitude};
                double[] z = {point.Altitude.GetValueOrDefault()};
                Reproject.ReprojectPoints(xy, z, _srcLatLon, _srcUtm, 0, 1);
                utmArray[i] = new Position(xy[0], xy[1], z[0]);
            }

            return utmArray;
        }

        public IPosition UtmToLatLon(double utmX, double utmY, int zone)
        {
            double[] utmXs = {utmX};
            double[] utmYs = {utmY};

            return UtmToLatLon(utmXs, utmYs, zone)[0];
        }

        public IPosition[] UtmToLatLon(double[] utmX, double[] utmY, int zone)
        {
            // Every point in this call is treated as lying in the given zone. The zone's
            // projection also replaces the shared _srcUtm.
            _srcUtm = ProjectionInfo.FromEpsgCode(Convert.ToInt32(EpsgUtmAuthCode + zone.ToString()));

            var count = utmX.Length;
            // Interleaves eastings and northings into one x,y array for ReprojectPoints. Surplus
            // values on a longer array are dropped.
            var xy = ToCombinedXy(utmX, utmY);
            double[] z = new double[count];
            Reproject.ReprojectPoints(xy, z, _srcUtm, _srcLatLon, 0, count);
            return PointsFromXy(xy);
        }

        public IPosition[] UtmToLatLon(IPosition[] positions, int zone)
        {
            // Reads easting from Latitude and northing from Longitude, which is the layout the
            // LatLonToUtm overloads produce.
            double[] utmX = positions.Select(x => x.Latitude).ToArray();
            double[] utmY = positions.Select(x => x.Longitude).ToArray();
            return UtmToLatLon(utmX, utmY, zone);
        }

        public IPosition UtmToLatLon(IPosition point, int zone)
        {
            var utmX = point.Latitude;
            var utmY = point.Longitude;
            return UtmToLatLon(utmX, utmY, zone);
        }

        private static double[] ToCombinedXy(double[] x, double[] y) => x.Interleave(y).ToArray();

        public IPosition[] PointsFromXy(double[] xy)
        {
            // Reads consecutive x,y pairs. After reprojection to lat/lon, x is longitude and y is
            // latitude, so each Position gets y as its latitude. An odd trailing value is ignored.
            var numberOfPoints = xy.Length / 2;
            IPosition[] points = new IPosition[numberOfPoints];
            for (var pointIndex = 0; pointIndex < numberOfPoints; pointIndex++)
            {
                var index = pointIndex * 2;
                var easting = xy[index];
                var northing = xy[index + 1];
                var point = new Position(northing, easting);
                points[pointIndex] = point;
            }

            return points;
        }

        public int GetUtmZone(double latitude, double longitude)
        {
            var lonZone = longitude + 180 - System.Math.Floor((longitude + 180.0) / 360) * 360 - 180;
            // Applies the same zone rule as the CoordinateSharp converter. Longitude 4 at latitude
            // 60 gives 32, and longitude 30 at latitude 78 gives 35 where the formula gives 36.
            var zone = (int)System.Math.Floor((lonZone + 180) / 6) + 1;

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
