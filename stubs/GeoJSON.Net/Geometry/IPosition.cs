// Stands in for GeoJSON.Net (not served by NuGet): a position's interface.
namespace GeoJSON.Net.Geometry
{
    /// <summary>
    /// A position in degrees (or any x/y pair the caller stores as latitude/longitude).
    /// </summary>
    public interface IPosition
    {
        double Latitude { get; }
        double Longitude { get; }
        double? Altitude { get; }
    }
}
