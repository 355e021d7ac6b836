/*
 * Writes a small ZMAP+ grid to a temporary file and reads it two ways. SurfaceParser passes a
 * feature collection to a callback, and SurfaceIoJson then loads the surface from that feature's
 * JSON. ZMapPlusReader reads the same file directly. The first test checks the surface's name, id,
 * zone, size, depth range and bounds; the second checks where the null node lands in the flat
 * value list.
 */
using System.IO;
using System.Linq;
using Dorvorio.IO.utils;
using Dorvorio.Pres.Surfaces;
using Dorvorio.Shared.Models.Surfaces;
using GeoJSON.Net.Feature;
using Newtonsoft.Json;
using Xunit;

namespace Dorvorio.Tests.Geo
{
    /// <summary>
    /// A ZMAP+ surface grid imported as one surface feature, then read as a surface the way the
    /// import loader does (feature JSON through SurfaceIoJson).
    /// </summary>
    public class SurfaceImportTests
    {
        // 3 rows x 4 columns, column by column from the top; one null node in the second column.
        private const string ZMap =
            "! Exported from Petrel\n" +
            "@TOP_REEK HEADER, GRID, 5\n" +
            "15, 0.1000000E+31, , 7, 1\n" +
            "3, 4, 430000.0, 430300.0, 6500000.0, 6500200.0\n" +
            "0.0, 0.0, 0.0\n" +
            "@\n" +
            "   1500.0000000   1510.0000000   1520.0000000\n" +
            "   1505.0000000  0.1000000E+31   1525.0000000\n" +
            "   1507.0000000   1517.0000000   1527.0000000\n" +
            "   1509.0000000   1519.0000000   1530.0000000\n";

        /// <summary>
        /// Each call writes to a new temporary folder, so the tests share no file.
        /// </summary>
        private static string WriteGrid()
        {
            var path = Path.Combine(Directory.CreateTempSubdirectory("dorvorio-zmap").FullName, "top_reek.zmap");
            File.WriteAllText(path, ZMap);
            return path;
        }

        [Fact]
        public void ZmapGridBecomesSurfaceFeatureThatLoadsAsSurface()
        {
            var path = WriteGrid();
            FeatureCollection collection = null;
            // Starts as a non-null marker, so Assert.Null below also proves the callback ran.
            string error = "not called";

            // The callback must have run before the call returns, since its results are asserted
            // right after.
            SurfaceParser.ParseSurfaceFile(path, "ED50", 31, Domain.Meter, (c, e) => (collection, error) = (c, e));

            Assert.Null(error);
            var feature = Assert.Single(collection.Features);
            // Round-trips the feature through its JSON, as the import loader reads it.
            var surface = new SurfaceIoJson().LoadFromText(JsonConvert.SerializeObject(feature));
            // The name matches the file name without its extension.
            Assert.Equal("top_reek", surface.Name);
            Assert.Equal(feature.Properties["ContentId"].ToString(), surface.ContentId.ToString());
            Assert.Equal(31, surface.UtmZone);
            Assert.Equal(Domain.Meter, surface.Domain);
            Assert.Equal(4, surface.SurfaceCoordinateUtilities.MaxWidth);
            Assert.Equal(3, surface.SurfaceCoordinateUtilities.MaxHeight);
            // 1500 and 1530 are the smallest and largest real nodes; the 0.1000000E+31 node, a
            // value the header also carries, is not counted.
            Assert.Equal(1500f, surface.SurfaceCoordinateUtilities.MinValueDepth);
            Assert.Equal(1530f, surface.SurfaceCoordinateUtilities.MaxValueDepth);
            // Boundaries come as x min, y min, x max, y max, taken from the header's x range
            // 430000 to 430300 and y range 6500000 to 6500200.
            Assert.Equal(new[] { 430000.0, 6500000.0, 430300.0, 6500200.0 }, surface.SurfaceCoordinateUtilities.SurfaceBoundaries);
        }

        [Fact]
        public void ZmapReaderKeepsNullNodesInPlaceAsNaN()
        {
            var reader = new ZMapPlusReader();
            reader.Init(WriteGrid());

            Assert.Equal(3, reader.ZmapPlusMetaData.NumRows);
            Assert.Equal(4, reader.ZmapPlusMetaData.NumColumns);
            // 3 rows by 4 columns gives 12 values, with the null node included.
            Assert.Equal(12, reader.DepthValue.Count);
            // Values run column by column from the top. The first column fills indices 0 to 2 and
            // the second 3 to 5 (1505, null, 1525), so index 4 is the null node as NaN and index 5
            // is 1525.
            Assert.True(double.IsNaN(reader.DepthValue[4]));
            Assert.Equal(1525.0, reader.DepthValue[5]);
        }
    }
}
