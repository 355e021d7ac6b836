/*
 * Feeds FastCsvReader in-memory CSV text. It checks that values come back in the order the columns
 * were asked, not in file order, and which calls are refused.
 */
using System;
using System.IO;
using System.Text;
using Dorvorio.IO.utils;
using Xunit;

namespace Dorvorio.Tests.IO
{
    /// <summary>
    /// The column-sequence CSV reader: values come back in the asked order, line by line.
    /// </summary>
    public class FastCsvReaderTests
    {
        /// <summary>
        /// UTF-8 bytes in a MemoryStream, which is the form the reader takes.
        /// </summary>
        private static Stream Csv(string text) => new MemoryStream(Encoding.UTF8.GetBytes(text));

        [Fact]
        public void ReturnsTheAskedColumnsInTheirOrderForEachLine()
        {
            var text = "wlbName,wlbPurpose,wlbTotalDepth\r\n" +
                       "25/8-4, WILDCAT,2600\r\n" +
                       "\"15/9-19 S, A\",APPRAISAL,4100\r\n";
            // Columns are asked in reverse file order, so each line yields the total depth before
            // the name.
            using var reader = new FastCsvReader(Csv(text), Encoding.UTF8, "wlbTotalDepth", "wlbName");

            Assert.True(reader.ParseNextLine());
            Assert.Equal("2600", reader.GetNextValue());
            Assert.Equal("25/8-4", reader.GetNextValue());
            Assert.True(reader.ParseNextLine());
            Assert.Equal("4100", reader.GetNextValue());
            // The quoted name keeps its inner comma and loses its quotes.
            Assert.Equal("15/9-19 S, A", reader.GetNextValue());
            // Returns false after the last line, with no empty trailing line read.
            Assert.False(reader.ParseNextLine());
        }

        [Fact]
        public void MissingColumnAndValuesAskedOutsideALineAreRefused()
        {
            // An asked column missing from the header is refused at construction, and an empty
            // stream has no header at all.
            Assert.Throws<ArgumentException>(() => new FastCsvReader(Csv("a,b\n1,2\n"), "c"));
            Assert.Throws<ArgumentException>(() => new FastCsvReader(Csv(""), "a"));

            using var reader = new FastCsvReader(Csv("a,b\n1,2\n"), "b");
            // No line has been parsed yet.
            Assert.Throws<InvalidOperationException>(() => reader.GetNextValue());
            reader.ParseNextLine();
            Assert.Equal("2", reader.GetNextValue());
            // Only one column was asked, so a second value from the same line is refused.
            Assert.Throws<InvalidOperationException>(() => reader.GetNextValue());
        }
    }
}
