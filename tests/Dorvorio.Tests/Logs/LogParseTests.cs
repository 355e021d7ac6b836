/*
 * Checks GenericLog.Parse and CompositeLog.Parse on in-memory log text, with the format picked by
 * the file name's extension. A LAS text gives a wellbore name, curves keyed by mnemonic in file
 * order, a unit per curve and null-marked samples. Feet depths come back in metres, and the DEPT
 * curve holds the same converted values. DEV and semicolon CSV texts give the same kind of log,
 * with CSV text columns kept in ValuesString. An extension with no parser throws
 * NotImplementedException.
 */
using System;
using System.Linq;
using Dorvorio.Core.Util;
using Dorvorio.Models.WellLogs;
using Xunit;

namespace Dorvorio.Tests.Logs
{
    /// <summary>
    /// Well log files parsed by their extension (LAS, DEV, CSV) as the well view loads them.
    /// </summary>
    public class LogParseTests
    {
        /// <summary>
        /// Builds a three-sample LAS 2.0 text with the given depth unit on STRT and DEPT. PHIE
        /// holds the NULL value in the second sample and SWE holds it in the third.
        /// </summary>
        private static string Las(string depthUnit) =>
            "~Version INFORMATION\n" +
            " VERS.   2.0 : CWLS LOG ASCII STANDARD - VERSION 2.0\n" +
            " WRAP.   NO  : ONE LINE PER DEPTH STEP\n" +
            "~Well INFORMATION\n" +
            $" STRT.{depthUnit}  1500.0 : START DEPTH\n" +
            " NULL.   -999.25 : NULL VALUE\n" +
            " WELL.   25/8-4 : WELL\n" +
            "~Curve INFORMATION\n" +
            $" DEPT.{depthUnit}     : DEPTH\n" +
            " PHIE.V/V   : EFFECTIVE POROSITY\n" +
            " SWE.V/V    : WATER SATURATION\n" +
            "~A  DEPT  PHIE  SWE\n" +
            "1500.0  0.21     0.35\n" +
            "1500.5  -999.25  0.40\n" +
            "1501.0  0.19     -999.25\n";

        [Fact]
        public void LasLogGivesWellboreCurvesAndNulls()
        {
            var log = GenericLog.Parse("25_8-4_CPI.las", Las("M"));

            Assert.Equal("25_8-4_CPI.las", log.FileName);
            Assert.Equal("25/8-4", log.WellboreName);
            Assert.Equal(new[] { "DEPT", "PHIE", "SWE" }, log.Values.Keys);
            Assert.Equal("V/V", log.Units["PHIE"]);
            Assert.Equal(new[] { 1500.0, 1500.5, 1501.0 }, log.DepthValues);
            Assert.Equal(0.21, log.Values["PHIE"][0]);
            Assert.True(log.IsNull(log.Values["PHIE"][1]));
            Assert.True(log.IsNull(log.Values["SWE"][2]));
            // A sample equal to the declared NULL value, -999.25, is reported null, but 0.40 in
            // that same row is not. Nulls are therefore judged per sample, not per row.
            Assert.False(log.IsNull(log.Values["SWE"][1]));
        }

        [Fact]
        public void FeetDepthsAreConvertedToMetres()
        {
            var log = GenericLog.Parse("25_8-4_CPI.las", Las("FT"));

            Assert.Equal(UnitSystem.Metric, log.DepthUnitSystem);
            // 1500 ft × 0.3048 = 457.2 m, compared to three decimals. DepthUnitSystem reads Metric
            // even though the file declared FT.
            Assert.Equal(1500.0 * 0.3048, log.DepthValues[0], 3);
            // The DEPT curve itself holds the converted metres too, equal element by element to
            // DepthValues.
            Assert.Equal(log.DepthValues, log.Values["DEPT"]);

            // The composite log is built again from the parsed log and keeps its metres.
            Assert.Equal(1500.0 * 0.3048, CompositeLog.Parse("25_8-4_CPI.las", Las("FT")).DepthValues[0], 3);
        }

        [Fact]
        public void DevAndCsvAreReadByExtensionAndOtherTypesAreRefused()
        {
            // DEV text: '#' header lines give the well name and a null value of -999, a line
            // naming MD and GR follows, and MD supplies the depths.
            var dev = GenericLog.Parse("25_8-4.dev", "# WELL NAME: 25/8-4\n# NULL VALUE: -999\nMD  GR\n1500  85.2\n1501  -999\n");
            Assert.Equal("25/8-4", dev.WellboreName);
            Assert.Equal(new[] { 1500.0, 1501.0 }, dev.DepthValues);
            Assert.True(dev.IsNull(dev.Values["GR"][1]));

            // CSV text: semicolon-separated with a header. Wellbore gives the name and MD the
            // depths, Lithology stays text, and the empty TOC on the second row counts as null.
            var csv = GenericLog.Parse("25_8-4_cuttings.csv", "Wellbore;MD;Lithology;TOC\n25/8-4;1500;Sandstone;1.2\n25/8-4;1510;Shale;\n");
            Assert.Equal("25/8-4", csv.WellboreName);
            Assert.Equal(new[] { 1500.0, 1510.0 }, csv.DepthValues);
            Assert.Equal(new[] { "Sandstone", "Shale" }, csv.ValuesString["Lithology"]);
            Assert.True(csv.IsNull(csv.Values["TOC"][1]));

            // The .txt extension is refused even though the content would be readable as columns.
            Assert.Throws<NotImplementedException>(() => GenericLog.Parse("25_8-4.txt", "MD GR\n1500 85\n"));
        }
    }
}
