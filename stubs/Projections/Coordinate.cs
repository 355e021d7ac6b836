// Stand-in for CoordinateSharp: a WGS84 latitude/longitude with its UTM position (zone picked by
// the UTM rules, Norway and Svalbard included), computed with ProjNET.
namespace CoordinateSharp
{
    public class Coordinate
    {
        private UniversalTransverseMercator _utm;

        public Coordinate(double latitude, double longitude)
        {
            Latitude = new CoordinatePart(latitude);
            Longitude = new CoordinatePart(longitude);
        }

        public CoordinatePart Latitude { get; }
        public CoordinatePart Longitude { get; }

        public UniversalTransverseMercator UTM =>
            _utm ??= UniversalTransverseMercator.FromLatLong(Latitude.DecimalDegree, Longitude.DecimalDegree);
    }
}
