using System.IO;
using System.Linq;
using Dorvorio.IO.utils;
using EGIS.ShapeFileLib;
using GeoJSON.Net.Geometry;
using Xunit;

namespace Dorvorio.Tests.Import
{
    /// <summary>
    /// GeoJSON (.geojson) and Esri JSON (.json) import: the check before import, then the features.
    /// </summary>
    public class JsonImportTests
    {
        private static string Write(string name, string text)
        {
            var path = Path.Combine(Directory.CreateTempSubdirectory("dorvorio-json").FullName, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void GeoJsonPolygonCollectionIsValidAndReadsBothFeatures()
        {
            var path = Write("areas.geojson", @"{""type"":""FeatureCollection"",""features"":[
                {""type"":""Feature"",""properties"":{""Name"":""North""},""geometry"":{""type"":""Polygon"",""coordinates"":[[[2.0,60.0],[3.0,60.0],[3.0,61.0],[2.0,60.0]]]}},
                {""type"":""Feature"",""properties"":{""Name"":""South""},""geometry"":{""type"":""Polygon"",""coordinates"":[[[2.0,58.0],[3.0,58.0],[3.0,59.0],[2.0,58.0]]]}}]}");

            var validity = GeoJsonParser.CheckValidity(path);

            Assert.True(validity.IsValid);
            Assert.Equal(2, validity.NumberOfEntries);
            Assert.Equal(ShapeType.Polygon, validity.GeometryType);
            Assert.False(validity.IsUtmCoordinates);
            var features = GeoJsonParser.ParseFile(path, "ED50", 31).Features;
            Assert.Equal(new[] { "North", "South" }, features.Select(f => f.Properties["Name"].ToString()));
            Assert.Equal(61.0, ((Polygon)features[0].Geometry).Coordinates[0].Coordinates[2].Latitude);
        }

        [Fact]
        public void EsriJsonRingsAndPathsBecomePolygonAndLineString()
        {
            var path = Write("export.json", @"{""displayFieldName"":""NAME"",""spatialReference"":{""wkid"":4230},""features"":[
                {""attributes"":{""NAME"":""Block 25/8"",""AREA"":12.5},""geometry"":{""rings"":[[[2.0,60.0],[3.0,60.0],[3.0,61.0],[2.0,60.0]]]}},
                {""attributes"":{""NAME"":""Pipeline""},""geometry"":{""paths"":[[[2.0,60.0],[2.5,60.5]]]}}]}");

            var validity = JsonParser.CheckValidity(path);
            Assert.True(validity.IsValid);
            Assert.Equal(2, validity.NumberOfEntries);

            var features = JsonParser.ParseFile(path, "ED50", 31).Features;
            var block = Assert.IsType<Polygon>(features[0].Geometry);
            Assert.Equal("Block 25/8", features[0].Properties["NAME"]);
            Assert.Equal("12.5", features[0].Properties["AREA"]);
            Assert.Equal(61.0, block.Coordinates[0].Coordinates[2].Latitude);
            var pipeline = Assert.IsType<LineString>(features[1].Geometry);
            Assert.Equal(2.5, pipeline.Coordinates[1].Longitude);
        }
    }
}
