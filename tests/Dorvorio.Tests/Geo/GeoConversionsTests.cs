using Dorvorio.Pres.Utils;
using Xunit;

namespace Dorvorio.Tests.Geo
{
    /// <summary>
    /// Latitude/longitude to UTM and back on ED50, as the map's cameras and the imports use it.
    /// </summary>
    [Collection("FrameLoop")]
    public class GeoConversionsTests
    {
        [Fact]
        public void Ed50LatLonConvertsToUtmZone32AndBack()
        {
            Assert.Equal(32, GeoConversions.GetUtmZone(60, 5));

            var utm = GeoConversions.LatLonToUtm(60, 5, 1f, "ED50");
            Assert.Equal(276968.8, utm.x, 0.5);
            Assert.Equal(6658313.1, utm.y, 0.5);

            var latLon = GeoConversions.UtmToLatLon(276968.8, 6658313.1, 32, "ED50");
            Assert.Equal(60.0, latLon.x, 5);
            Assert.Equal(5.0, latLon.y, 5);
        }
    }
}
