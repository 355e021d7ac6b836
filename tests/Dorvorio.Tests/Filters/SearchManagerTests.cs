/*
 * Feeds three fields to SearchManager under one data type and checks partial, prefix and
 * after-removal searches.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Core.Search;
using Dorvorio.Shared.Models.Internal.DataManagement;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Xunit;

namespace Dorvorio.Tests.Filters
{
    /// <summary>
    /// The top bar's search over the features drawn on the map.
    /// </summary>
    public class SearchManagerTests
    {
        /// <summary>
        /// Each field gets a fresh ContentId, so a hit can be traced back to the feature that was
        /// added.
        /// </summary>
        private static Feature Field(string name) => new Feature(new Point(new Position(58.8, 2.6)),
            new Dictionary<string, object> { { "Name", name }, { "ContentId", Guid.NewGuid().ToString() } });

        [Fact]
        public void NamesAreFoundByPartUntilTheirDataTypeIsRemoved()
        {
            var search = new SearchManager();
            var sverdrup = Field("JOHAN SVERDRUP");
            search.AddToSearch(new[] { sverdrup, Field("EDVARD GRIEG"), Field("IVAR AASEN") }, DataType.Field);

            // Lowercase "sverd" finds the uppercase name, so CONTAINS ignores case; the hit
            // carries the data type name as Source.
            var hit = Assert.Single(search.Search("sverd", SearchOptions.CONTAINS).Features);
            Assert.Equal("JOHAN SVERDRUP", hit.Properties["Name"]);
            Assert.Equal("Field", hit.Properties["Source"]);
            Assert.Equal(sverdrup.Properties["ContentId"], hit.Properties["ContentId"]);
            // STARTS_WITH misses because the name begins with JOHAN.
            Assert.Empty(search.Search("sverd", SearchOptions.STARTS_WITH).Features);

            search.RemoveDataType(DataType.Field);

            // Removing the data type drops its features from later searches.
            Assert.Empty(search.Search("sverd", SearchOptions.CONTAINS).Features);
        }
    }
}
