/*
 * Writes deviation files and loads them with the folder loader and the single-file reader. It
 * checks the header values, the columns and how Z is found.
 */
using System.IO;
using Dorvorio.IO.Wellpath;
using Xunit;

namespace Dorvorio.Tests.IO
{
    /// <summary>
    /// Petrel well deviation (.dev) files read into wellpaths.
    /// </summary>
    public class WellpathIoPetrelDevTests
    {
        [Fact]
        public void FolderOfDevFilesLoadsOneWellpathPerFile()
        {
            var folder = Directory.CreateTempSubdirectory("dorvorio-dev").FullName;
            File.WriteAllText(Path.Combine(folder, "25_8-4.dev"),
                "# WELL TRACE FROM PETREL\r\n" +
                "# WELL NAME:              25/8-4\r\n" +
                "# WELL HEAD X-COORDINATE: 456000.00 (m)\r\n" +
                "# WELL KB:                25.00 (m)\r\n" +
                "# MD AND TVD ARE REFERENCED (=0) AT KB AND INCREASE DOWNWARDS\r\n" +
                "# XYZ TRACE IS GIVEN IN COORDINATE SYSTEM ED50-UTM31\r\n" +
                "#======================================================================\r\n" +
                "      MD          X            Y           Z          TVD       INCL\r\n" +
                "#======================================================================\r\n" +
                "    0.00  456000.00  6500000.00     25.00       0.00     0.0\r\n" +
                " 1000.00  456010.00  6500020.00   -974.50     999.50     2.5\r\n");
            // A non-.dev file in the folder, which the loader ignores.
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a wellpath");

            // Only the .dev file yields a wellpath.
            var wellpath = Assert.Single(new WellpathCollectionIoPetrelDev().Load(folder));

            Assert.Equal("25/8-4", wellpath.Wellbore);
            // The "(m)" suffix on the KB header line is dropped when reading 25.
            Assert.Equal(25.0, wellpath.KellyBushing);
            // Datum and zone both come from the ED50-UTM31 coordinate system line.
            Assert.Equal("ED50", wellpath.GeodeticDatum);
            Assert.Equal(31, wellpath.UtmZone);
            Assert.Equal(new[] { 0.0, 1000.0 }, wellpath.Md);
            Assert.Equal(new[] { 456000.0, 456010.0 }, wellpath.X);
            Assert.Equal(new[] { 6500000.0, 6500020.0 }, wellpath.Y);
            // Z is read from its own column; KB 25 minus TVD 999.5 would also give -974.5.
            Assert.Equal(new[] { 25.0, -974.5 }, wellpath.Z);
            // TD is the last MD.
            Assert.Equal(1000.0, wellpath.TD);
        }

        [Fact]
        public void WithoutZColumnDepthIsKbMinusTvdAndWithoutColumnHeaderFileIsRejected()
        {
            var io = new WellpathIoPetrelDev();

            // No Z column here, only TVD.
            var wellpath = io.LoadFromStream("# WELL NAME: 15/9-19\n# WELL KB: 30\nMD X Y TVD\n1200 430000 6470000 1180\n");

            // Z is KB minus TVD: 30 − 1180 = −1150.
            Assert.Equal(new[] { -1150.0 }, wellpath.Z);
            // Without a column header line, the file is refused with InvalidDataException.
            Assert.Throws<InvalidDataException>(() => io.LoadFromStream("# WELL NAME: 15/9-19\n# WELL KB: 30\n"));
        }
    }
}
