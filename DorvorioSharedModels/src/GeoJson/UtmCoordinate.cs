using Newtonsoft.Json;

namespace Dorvorio.Shared.Models.GeoJson
{
    /// <summary>
    /// A UTM position: easting and northing in metres within UtmZone, with an altitude. Stored in
    /// feature properties under "UtmPosition".
    /// </summary>
    public class UtmCoordinate
    {
        public double Easting { get; }
        public double Northing { get; }
        public double Altitude { get; }
        public int UtmZone { get; }

        [JsonConstructor]
        public UtmCoordinate(double easting, double northing, double altitude, int utmZone)
        {
            Easting = easting;
            Northing = northing;
            Altitude = altitude;
            UtmZone = utmZone;
        }
    }
}
