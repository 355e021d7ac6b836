/*
 * Picks latitude or longitude; Latitude is zero and therefore the default.
 */
namespace Dorvorio.Core.Util
{
    public enum GlobeAxis
    {
        Latitude,
        Longitude
    }
}
