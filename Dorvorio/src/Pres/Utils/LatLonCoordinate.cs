using System;
using Mapbox.Utils;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// A geographic position in decimal degrees. ToVector2D gives the Mapbox order, latitude in x
    /// and longitude in y.
    /// </summary>
    [Serializable]
    public struct LatLonCoordinate
    {
        public double Latitude;
        public double Longitude;

        public LatLonCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public Vector2d ToVector2D() => new Vector2d(Latitude, Longitude);

        public override string ToString() => $"({Latitude}, {Longitude})";
    }
}
