/*
 * Checks two GeoJsonParsingUtils helpers directly. ToMultiPolygon throws ArgumentException for a
 * LineString geometry, and TryParseStringArray turns null into an empty array and a single string
 * into a one-element array.
 */
using System;
using Dorvorio.Shared.Models.GeoJson;
using GeoJSON.Net.Feature;
using Newtonsoft.Json;
using Xunit;

namespace Dorvorio.Tests.SharedModels
{
    /// <summary>
    /// The geometry and partner-list rules ApplicationAreaIoJsonNet.LoadFromText rests on.
    /// </summary>
    public class ApplicationAreaFeatureTests
    {
        [Fact]
        public void AnAreaMustBeAPolygonOrMultiPolygon()
        {
            var line = JsonConvert.DeserializeObject<Feature>(
                @"{""type"":""Feature"",""geometry"":{""type"":""LineString"",""coordinates"":[[2,60],[3,61]]},""properties"":{}}");

            Assert.Throws<ArgumentException>(() => GeoJsonParsingUtils.ToMultiPolygon(line.Geometry));
        }

        [Fact]
        public void PartnerListMayBeMissingOrASingleName()
        {
            Assert.Empty(GeoJsonParsingUtils.TryParseStringArray(null));
            Assert.Equal(new[] { "Fjord Petro" }, GeoJsonParsingUtils.TryParseStringArray("Fjord Petro"));
        }
    }
}
