/*
 * Parses CSV text through GenericCsvParser.ParseCsv and checks the JSON string it returns. With a
 * WKT column the result is a FeatureCollection: each row's shape becomes its geometry and the
 * remaining columns become its properties. Without one, the result is a JSON array of row objects.
 * The first test passes ';' as the delimiter, and the second calls ParseCsv with no delimiter on
 * comma-separated text.
 */
using System.IO;
using Dorvorio.IO.utils;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dorvorio.Tests.IO
{
    /// <summary>
    /// CSV with or without WKT shape columns: a FeatureCollection or a list of rows.
    /// </summary>
    public class GenericCsvParserTests
    {
        [Fact]
        public void WktColumnMakesFeaturesWithTheOtherColumnsAsProperties()
        {
            // The polygon ring closes on its first point. Its third vertex, 2.5 59.5, is checked
            // below as coordinates[0][2], that is ring 0, point 2, in the x-then-y order WKT
            // writes.
            var text = "Name;Shape;Play\n" +
                       "Gullhorn;POLYGON ((2.0 59.0, 2.5 59.0, 2.5 59.5, 2.0 59.0));Upper Jurassic\n" +
                       "Ravn;POINT (2.2 59.2);Paleocene\n";

            // ParseCsv returns JSON text rather than an object, so the text is parsed here before
            // its shape is inspected.
            var json = JObject.Parse(GenericCsvParser.ParseCsv(new StringReader(text), ";"));

            Assert.Equal("FeatureCollection", (string)json["type"]);
            var features = (JArray)json["features"];
            Assert.Equal(2, features.Count);
            Assert.Equal("Polygon", (string)features[0]["geometry"]["type"]);
            Assert.Equal(new[] { 2.5, 59.5 }, features[0]["geometry"]["coordinates"][0][2].ToObject<double[]>());
            Assert.Equal("Gullhorn", (string)features[0]["properties"]["Name"]);
            Assert.Equal("Upper Jurassic", (string)features[0]["properties"]["Play"]);
            // The WKT column goes into the geometry and does not appear again among the
            // properties.
            Assert.Null(features[0]["properties"]["Shape"]);
            Assert.Equal("Point", (string)features[1]["geometry"]["type"]);
        }

        [Fact]
        public void WithoutWktRowsComeBackAsListAndARowLongerThanTheHeaderFailsTheParse()
        {
            var text = "Name,Block\n" +
                       "Gullhorn, 25/7 \n";

            // The spaces around 25/7 in the input are gone in the parsed value, as the Block
            // assertion shows.
            var rows = JArray.Parse(GenericCsvParser.ParseCsv(new StringReader(text)));

            var row = Assert.Single(rows);
            Assert.Equal("Gullhorn", (string)row["Name"]);
            Assert.Equal("25/7", (string)row["Block"]);
            // A row with a third field under a two-column header makes the whole parse throw.
            // ThrowsAny accepts any exception type.
            Assert.ThrowsAny<System.Exception>(() => GenericCsvParser.ParseCsv(new StringReader(text + "Ravn,25/8,extra\n")));
        }
    }
}
