using System.Collections.Generic;
using Dorvorio.Core.Util;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;

namespace Dorvorio.Models.WellLogs
{
    /// <summary>
    /// QEMSCAN mineralogy of cuttings, the raw table (file name ending _RAW_1): every mineral per sample depth, in percent.
    /// </summary>
    public class CuttingsQemscanRawLog : AbstractLog, ICuttingsMineralLog
    {
        public override LogType Type => LogType.QemScan;

        public CuttingsQemscanRawLog(string fileName, string wellboreName, double[] nullValues, Dictionary<string, string> units,
            Dictionary<string, double[]> values, Dictionary<string, string[]> valuesString, UnitSystem depthUnitSystem)
            : base(fileName, wellboreName, nullValues, units, values, valuesString, LogExtensions.FindDepthKey(values),
                depthUnitSystem)
        {
        }

        /// <summary>
        /// Reads the file by its extension (CSV, LAS or DEV).
        /// </summary>
        public static CuttingsQemscanRawLog Parse(string fileName, string text)
        {
            var log = GenericLog.Parse(fileName, text);
            return new CuttingsQemscanRawLog(fileName, log.WellboreName, log.NullValues, log.Units, log.Values, log.ValuesString,
                log.DepthUnitSystem);
        }

        public override UnitType Unit(PlotSource source, IPlotItem item) => UnitType.Percentage;
    }
}
