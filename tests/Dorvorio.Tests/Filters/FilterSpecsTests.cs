/*
 * Round-trips a filter spec with two rows through Json.NET and checks the queries built from the
 * loaded copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Filters;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Newtonsoft.Json;
using Xunit;

namespace Dorvorio.Tests.Filters
{
    /// <summary>
    /// A custom (advanced) filter as the filter manager saves it and loads it back, and the query
    /// its cloud handler sends.
    /// </summary>
    public class FilterSpecsTests
    {
        [Fact]
        public void SavedFilterLoadsBackWithOneInitialSegmentAndQueriesOnlyActiveRows()
        {
            var spec = new FilterSpecs("Prospect", Guid.NewGuid(), "Large mapped prospects", "", DataType.Prospect, null, null);
            spec.FilterQueries.Add(new FilterQuery("AND", "FilterValues.RecoverableOe", ">", 10));
            // Added with a trailing false; the query built with false below leaves this row out.
            spec.FilterQueries.Add(new FilterQuery("AND", "FilterValues.Status", "=", "Mapped", false));

            // Serialized inside an array and read back as a list.
            var loaded = Assert.Single(JsonConvert.DeserializeObject<List<FilterSpecs>>("[" + JsonConvert.SerializeObject(spec) + "]"));

            Assert.Equal(spec, loaded);
            // Two rows were added yet three come back: the loaded spec carries one initial segment
            // in front.
            Assert.Equal(3, loaded.FilterQueries.Count);
            var query = loaded.GetFilterQuery(false);
            // The initial segment leads, then only the first AND row; the row added with false is
            // missing.
            Assert.Equal(new[] { "INITIAL", "AND" }, query.Select(q => q.LogicalOperator));
            Assert.Equal(new[] { "FilterData", "Prospect", "Prospect" }, query[0].SubQuery.Select(q => q.Value.ToString()));
            // 10 comes back as a long because Json.NET reads whole JSON numbers as Int64.
            Assert.Equal(("FilterValues.RecoverableOe", ">", 10L), (query[1].PropertyName, query[1].ComparisonOperator, query[1].Value));
            // Built with true, all three segments are returned, including the row added with
            // false.
            Assert.Equal(3, loaded.GetFilterQuery(true).Length);
        }
    }
}
