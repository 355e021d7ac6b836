/*
 * Converts GeoJSON positions between latitude/longitude and UTM. Converting back from UTM needs a
 * zone, which GetUtmZone computes from a coordinate.
 */
using GeoJSON.Net.Geometry;


namespace Dorvorio.Core.Util.GeographicConversions
{
    public interface ICoordinateConverter
    {
        IPosition[] LatLonToUtm(IPosition[] points);
        IPosition LatLonToUtm(IPosition point);
        IPosition[] UtmToLatLon(IPosition[] points, int zone);
        IPosition UtmToLatLon(IPosition point,int zone);
        int GetUtmZone(double latitude, double longitude);
    }
}
