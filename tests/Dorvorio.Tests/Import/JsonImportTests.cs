/*
 * Writes a small Esri JSON export to a temporary file and runs JsonParser on it. CheckValidity
 * must count its two features. ParseFile must turn the ring geometry into a GeoJSON Polygon and
 * the path geometry into a LineString, keeping each feature's attribute values.
 */
using System.IO;
using System.Linq;
using Dorvorio.IO.utils;
using EGIS.ShapeFileLib;
using GeoJSON.Net.Geometry;
using Xunit;

namespace Dorvorio.Tests.Import
{
    /// <summary>
    /// Esri JSON (.json) import: the check before import, then the features (GeoJSON goes through
    /// the import modal: Ui/ImportModalTests).
    /// </summary>
    public class JsonImportTests
    {
        /// <summary>
        /// Each call makes its own temporary subdirectory, so tests that write the same file name
        /// never collide.
        /// </summary>
        private static string Write(string name, string text)
        {
            var path = Path.Combine(Directory.CreateTempSubdirectory("dorvorio-json").FullName, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void EsriJsonRingsAndPathsBecomePolygonAndLineString()
        {
            // The first feature carries a closed ring under "rings", and the second carries a
            // two-point path under "paths"; the geometry key decides the resulting GeoJSON type.
            var path = Write("export.json", @"{""displayFieldName"":""NAME"",""spatialReference"":{""wkid"":4230},""features"":[
                {""attributes"":{""NAME"":""Block 25/8"",""AREA"":12.5},""geometry"":{""rings"":[[[2.0,60.0],[3.0,60.0],[3.0,61.0],[2.0,60.0]]]}},
                {""attributes"":{""NAME"":""Pipeline""},""geometry"":{""paths"":[[[2.0,60.0],[2.5,60.5]]]}}]}");

            var validity = JsonParser.CheckValidity(path);
            Assert.True(validity.IsValid);
            Assert.Equal(2, validity.NumberOfEntries);

            var features = JsonParser.ParseFile(path, "ED50", 31).Features;
            var block = Assert.IsType<Polygon>(features[0].Geometry);
            Assert.Equal("Block 25/8", features[0].Properties["NAME"]);
            // The numeric AREA attribute comes back as the string "12.5", so attribute values are
            // compared as text.
            Assert.Equal("12.5", features[0].Properties["AREA"]);
            // Points are stored as x then y, so the ring's third point [3.0, 61.0] has latitude
            // 61.0.
            Assert.Equal(61.0, block.Coordinates[0].Coordinates[2].Latitude);
            var pipeline = Assert.IsType<LineString>(features[1].Geometry);
            Assert.Equal(2.5, pipeline.Coordinates[1].Longitude);
        }
    }
}
