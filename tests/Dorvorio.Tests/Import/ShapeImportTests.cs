/*
 * Writes a one-polygon shapefile with NetTopologySuite, together with a projection file for ED50
 * UTM zone 31N, then runs ShapeParser on it. CheckValidity must report the record count, the
 * polygon type, UTM coordinates and the presence of the projection file. ParseFile, given the
 * datum and zone, must return the ring in latitude and longitude and keep the NAME attribute.
 */
using System.IO;
using System.Linq;
using Dorvorio.IO.utils;
using ShapeType = EGIS.ShapeFileLib.ShapeType;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using Xunit;
using GeoPolygon = GeoJSON.Net.Geometry.Polygon;

namespace Dorvorio.Tests.Import
{
    /// <summary>
    /// Shapefile import: the check before import, then the records as GeoJSON features, UTM
    /// coordinates converted to latitude/longitude on the chosen datum and zone.
    /// </summary>
    public class ShapeImportTests
    {
        /// <summary>
        /// Projection text passed to the writer; CheckValidity reports it back with the underscores
        /// of the name shown as spaces.
        /// </summary>
        private const string Ed50Utm31 =
            "PROJCS[\"ED_1950_UTM_Zone_31N\",GEOGCS[\"GCS_European_1950\",DATUM[\"D_European_1950\"," +
            "SPHEROID[\"International_1924\",6378388.0,297.0]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]]," +
            "PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",500000.0],PARAMETER[\"False_Northing\",0.0]," +
            "PARAMETER[\"Central_Meridian\",3.0],PARAMETER[\"Scale_Factor\",0.9996],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]";

        [Fact]
        public void UtmPolygonShapefileIsCheckedAndImportedAsLatLonFeature()
        {
            var path = Path.Combine(Directory.CreateTempSubdirectory("dorvorio-shape").FullName, "blocks.shp");
            // A closed 1000 m square in UTM metres: five points, with the last repeating the
            // first.
            var ring = new[]
            {
                new Coordinate(611549.6, 6653253.0), new Coordinate(611549.6, 6654253.0),
                new Coordinate(612549.6, 6654253.0), new Coordinate(612549.6, 6653253.0), new Coordinate(611549.6, 6653253.0)
            };
            var block = new NetTopologySuite.Features.Feature(new GeometryFactory().CreatePolygon(ring),
                new AttributesTable { { "NAME", "Block 25/8" } });
            // The projection text given here is what lets CheckValidity report HasProjectFile and
            // the coordinate system.
            Shapefile.WriteAllFeatures(new[] { block }, path, Ed50Utm31);

            var validity = ShapeParser.CheckValidity(path);

            Assert.True(validity.IsValid);
            Assert.Equal(1, validity.NumberOfEntries);
            Assert.Equal(ShapeType.Polygon, validity.GeometryType);
            Assert.True(validity.IsUtmCoordinates);
            Assert.True(validity.HasProjectFile);
            Assert.StartsWith("ED 1950 UTM Zone 31N", validity.CoordinateSystemWKT);

            // ParseFile is told to convert from datum "ED50" in zone 31, and the shell keeps all
            // five points.
            var feature = Assert.Single(ShapeParser.ParseFile(path, "ED50", 31).Features);
            Assert.Equal("Block 25/8", feature.Properties["NAME"]);
            var shell = Assert.IsType<GeoPolygon>(feature.Geometry).Coordinates.Single().Coordinates;
            Assert.Equal(5, shell.Count);
            // The corner at easting 611549.6 and northing 6653253.0 is expected at latitude 60 and
            // longitude 5, to four decimal places.
            Assert.Equal(60.0, shell[0].Latitude, 4);
            Assert.Equal(5.0, shell[0].Longitude, 4);
        }
    }
}
