using Dorvorio.Core.Util.GeographicConversions;

namespace Dorvorio.Pres.Surfaces
{
    /// <summary>
    /// Converts UTM coordinates of one datum (ED50 or WGS84) to latitude and longitude, through the
    /// datum's UTM projection (EPSG 230xx for the zone).
    /// </summary>
    public class LatLngUTMConverter
    {
        /// <summary>
        /// A geographic position in degrees.
        /// </summary>
        public class LatLng
        {
            public double Lat { get; }
            public double Lng { get; }

            public LatLng(double lat, double lng)
            {
                Lat = lat;
                Lng = lng;
            }
        }

        private readonly string _datum;

        public LatLngUTMConverter(string datum)
        {
            _datum = datum;
        }

        /// <summary>
        /// Only the northern hemisphere is supported, so the hemisphere letter is not read.
        /// </summary>
        public LatLng convertUtmToLatLng(double easting, double northing, int zone, string hemisphere)
        {
            var position = DotSpatialGeographicConversions.CreateWithDatum(_datum).UtmToLatLon(easting, northing, zone);
            return new LatLng(position.Latitude, position.Longitude);
        }
    }
}
