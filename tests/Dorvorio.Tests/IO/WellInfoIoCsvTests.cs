/*
 * Loads an exploration wellbore table from text and checks the dictionary built for each row.
 */
using System.IO;
using Dorvorio.IO.NPD.Wells;
using Xunit;

namespace Dorvorio.Tests.IO
{
    /// <summary>
    /// The NPD FactPages wellbore tables, one dictionary of column to value per wellbore.
    /// </summary>
    public class WellInfoIoCsvTests
    {
        [Fact]
        public void WellboreTableLoadsRowsKeyedByHeaderAndShortRowsLeaveColumnsOut()
        {
            // The # line is skipped, the padded cells are trimmed, and the last row has only two
            // cells.
            var text = "wlbWellboreName,wlbNpdidWellbore,wlbPurpose,wlbContent\n" +
                       "# comment\n" +
                       " 25/8-4 , 1234 , WILDCAT , OIL\n" +
                       "15/9-19 S,2345\n";

            var rows = new WellInfoIoNpdCsvExploration().Load(new StringReader(text));

            Assert.Equal(2, rows.Count);
            Assert.Equal("25/8-4", rows[0]["wlbWellboreName"]);
            Assert.Equal("OIL", rows[0]["wlbContent"]);
            Assert.Equal("2345", rows[1]["wlbNpdidWellbore"]);
            // Columns a short row lacks are absent from its dictionary, not empty.
            Assert.False(rows[1].ContainsKey("wlbPurpose"));
        }
    }
}
