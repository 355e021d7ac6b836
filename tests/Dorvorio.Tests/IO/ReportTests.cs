/*
 * Builds Report tables from string dictionaries and walks them with the row cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Common;
using Xunit;

namespace Dorvorio.Tests.IO
{
    /// <summary>
    /// The row-cursor table the field reports are returned in.
    /// </summary>
    public class ReportTests
    {
        /// <summary>
        /// One row keyed Field then Year; that key order becomes the report's attributes.
        /// </summary>
        private static Dictionary<string, string> Row(string field, string year) =>
            new Dictionary<string, string> { ["Field"] = field, ["Year"] = year };

        [Fact]
        public void RowsAreWalkedWithTheCursorAndReadByAttribute()
        {
            // The first row sets the attributes.
            var report = new Report(Row("Alvheim", "2020"));
            report.AddRow(Row("Alvheim", "2021"));

            Assert.Equal(new[] { "Field", "Year" }, report.Attributes);
            var years = new List<string>();
            // Next moves the cursor and returns false once it passes the last row.
            while (report.Next())
            {
                years.Add(report["Year"]);
            }
            Assert.Equal(new[] { "2020", "2021" }, years);
            Assert.True(report.IsAfterLast);
            // Count() still gives 2 with the cursor after the last row.
            Assert.Equal(2, report.Count());
        }

        [Fact]
        public void RowsWithOtherAttributesAreRefusedAndReadsOutsideTheRowsAreGuarded()
        {
            var report = new Report(Row("Alvheim", "2020"));

            // The same keys in another order are refused, so key order is part of the match.
            Assert.False(report.AddRow(new Dictionary<string, string> { ["Year"] = "2021", ["Field"] = "Alvheim" }));
            // A row missing an attribute is refused as well.
            Assert.False(report.AddRow(new Dictionary<string, string> { ["Field"] = "Alvheim" }));
            Assert.Equal(1, report.NumRows);

            // Before the first Next the cursor is at -1, and reading by name returns an empty
            // string.
            Assert.Equal(string.Empty, report["Field"]);
            // Previous at the start fails and leaves the cursor at -1.
            Assert.False(report.Previous());
            Assert.Equal(-1, report.CurrentRow);
            Assert.True(report.Next());
            // An unknown attribute also reads as empty.
            Assert.Equal(string.Empty, report["Unknown"]);
            Assert.False(report.Next());
            // Past the end, Next keeps returning false and the cursor stops at 1, the row count.
            Assert.False(report.Next());
            Assert.Equal(1, report.CurrentRow);
            // Reading by position after the last row throws, unlike the name reads above.
            Assert.Throws<IndexOutOfRangeException>(() => report[1]);
        }
    }
}
