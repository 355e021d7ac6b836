// Stands in for GeoJSON.Net (not served by NuGet): a position, written in GeoJSON as [lon, lat(, alt)].
using System;

namespace GeoJSON.Net.Geometry
{
    /// <summary>
    /// A latitude/longitude (and optional altitude); two positions with the same values are equal.
    /// </summary>
    public class Position : IPosition, IEquatable<Position>
    {
        public Position(double latitude, double longitude, double? altitude = null)
        {
            Latitude = latitude;
            Longitude = longitude;
            Altitude = altitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
        public double? Altitude { get; }

        public bool Equals(Position other)
        {
            return other != null && Latitude.Equals(other.Latitude) && Longitude.Equals(other.Longitude) &&
                   Nullable.Equals(Altitude, other.Altitude);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Position);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Latitude, Longitude, Altitude);
        }

        public override string ToString()
        {
            return Altitude.HasValue
                ? $"Latitude: {Latitude}, Longitude: {Longitude}, Altitude: {Altitude}"
                : $"Latitude: {Latitude}, Longitude: {Longitude}";
        }
    }
}
