using System.Collections.Generic;
using Dorvorio.Core.Util;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;

namespace Dorvorio.Models.WellLogs
{
    /// <summary>
    /// Drilling parameters recorded while drilling (rate of penetration, weight on bit, …) against
    /// depth.
    /// </summary>
    public class DrillingParameterLog : AbstractLog
    {
        public override LogType Type => LogType.DrllingParameterLog;

        public DrillingParameterLog(string fileName, string wellboreName, double[] nullValues,
            Dictionary<string, string> units, Dictionary<string, double[]> values,
            Dictionary<string, string[]> valuesString, UnitSystem depthUnitSystem)
            : base(fileName, wellboreName, nullValues, units, values, valuesString, LogExtensions.FindDepthKey(values),
                depthUnitSystem)
        {
        }

        /// <summary>
        /// Reads the file by its extension (LAS, DEV or CSV).
        /// </summary>
        public static DrillingParameterLog Parse(string fileName, string text)
        {
            var log = GenericLog.Parse(fileName, text);
            return new DrillingParameterLog(fileName, log.WellboreName, log.NullValues, log.Units, log.Values,
                log.ValuesString, log.DepthUnitSystem);
        }

        public override UnitType Unit(PlotSource source, IPlotItem item) => UnitType.None;
    }
}
