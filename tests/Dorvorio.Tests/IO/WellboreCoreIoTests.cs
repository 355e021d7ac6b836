/*
 * Reads core and core photo CSV text through the stream loaders, and a missing path through the
 * file loader. It checks that fields are matched by header name.
 */
using System.IO;
using Dorvorio.IO.NPD.Wells;
using Dorvorio.Models.NPD.Wells;
using Xunit;

namespace Dorvorio.Tests.IO
{
    /// <summary>
    /// The NPD FactPages wellbore core and core photo CSVs, read by header name.
    /// </summary>
    public class WellboreCoreIoTests
    {
        /// <summary>
        /// Header shared by both core tests.
        /// </summary>
        private const string CoreHeader =
            "wlbName,wlbCoreNumber,wlbCoreIntervalTop,wlbCoreIntervalBottom,wlbCoreIntervalUom,wlbTotalCoreLength," +
            "wlbNumberOfCores,wlbCoreSampleAvailable,wlbNPDID_wellbore,wlbCoreDateUpdated,datesyncNPD\n";

        [Fact]
        public void CoreCsvTextLoadsOneCorePerRow()
        {
            var text = CoreHeader +
                       "25/8-4,1,2501.5,2519,[m ],55.2,3,YES,1234,15.03.2019,01.02.2024\n" +
                       "25/8-4,2,2519,2537.75,[m ],55.2,3,YES,1234,15.03.2019,01.02.2024\n";

            // Load takes the CSV text itself.
            var cores = new WellboreCoreIoCsvStream().Load(text);

            Assert.Equal(2, cores.Count);
            var core = (WellboreCore)cores[1];
            Assert.Equal("25/8-4", core.WellboreName);
            Assert.Equal(2, core.CoreNumber);
            Assert.Equal(2519, core.CoreIntervalTop);
            Assert.Equal(2537.75, core.CoreIntervalBottom);
            // The unit text is kept as written, brackets and inner space included.
            Assert.Equal("[m ]", core.CoreIntervalUnitOfMeasurement);
            Assert.Equal(3, core.NumberOfCores);
            Assert.Equal(1234, core.WellboreNpdId);
            // Dates are day.month.year, so 15.03.2019 reads as 15 March 2019.
            Assert.Equal(new System.DateTime(2019, 3, 15), core.DateUpdated);
        }

        [Fact]
        public void BadRowIsSkippedAndMissingFileGivesNoCores()
        {
            var text = CoreHeader +
                       "25/8-4,1,2501.5,2519,m,55.2,3,YES,1234,15.03.2019,01.02.2024\n" +
                       "25/8-4,2,2519,25\"37,m,55.2,3,YES,1234,15.03.2019,01.02.2024\n" +
                       "25/8-4,3,2537,2556,m,55.2,3,YES,1234,15.03.2019,01.02.2024\n";

            var cores = new WellboreCoreIoCsvStream().Load(text);

            // The failing row is skipped and the rows around it are kept: cores 1 and 3.
            Assert.Equal(new[] { 1, 3 }, cores.ConvertAll(c => c.CoreNumber));
            // A path in a folder that does not exist gives an empty list rather than an exception.
            Assert.Empty(new WellboreCoreIoCsvFile().Load(Path.Combine(Path.GetTempPath(), "no-such-folder", "cores.csv")));
        }

        [Fact]
        public void CorePhotoCsvLoadsAndMissingColumnOnlyLeavesItsValueEmpty()
        {
            // The header has no image URL column.
            var text = "wlbName,wlbCoreNumber,wlbCorePhotoTitle,wlbNPDID_wellbore,wlbCorePhotoDateUpdated\n" +
                       "25/8-4,1,2500-2505m,1234,15.03.2019\n";

            var photos = new WellboreCorePhotoIoCsvStream().Load(text);

            var photo = (WellboreCorePhoto)Assert.Single(photos);
            Assert.Equal("25/8-4", photo.WellboreName);
            Assert.Equal(1, photo.CoreNumber);
            Assert.Equal("2500-2505m", photo.CorePhotoTitle);
            // The missing column leaves ImageUrl null while the other fields still load.
            Assert.Null(photo.ImageUrl);
            Assert.Equal(1234, photo.WellboreNpdId);
        }
    }
}
