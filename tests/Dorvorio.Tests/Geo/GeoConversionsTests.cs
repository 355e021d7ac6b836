using Dorvorio.Pres.Utils;
using Xunit;

namespace Dorvorio.Tests.Geo
{
    /// <summary>
    /// Latitude/longitude to UTM and back on ED50, as the map's cameras and the imports use it.
    /// </summary>
    public class GeoConversionsTests
    {
        [Fact]
        public void Ed50LatLonConvertsToUtmZone31AndBack()
        {
            Assert.Equal(31, GeoConversions.GetUtmZone(60, 5));

            var utm = GeoConversions.LatLonToUtm(60, 5, 1f, "ED50");
            Assert.Equal(611549.6, utm.x, 0.5);
            Assert.Equal(6653253.0, utm.y, 0.5);

            var latLon = GeoConversions.UtmToLatLon(611549.6, 6653253.0, 31, "ED50");
            Assert.Equal(60.0, latLon.x, 5);
            Assert.Equal(5.0, latLon.y, 5);
        }
    }
}
