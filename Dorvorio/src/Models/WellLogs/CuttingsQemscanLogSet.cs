using System.Collections.Generic;
using Dorvorio.Core.Util;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;
using Dorvorio.Pres.Utils;

namespace Dorvorio.Models.WellLogs
{
    /// <summary>
    /// The main and raw QEMSCAN tables of one well read as one log: depths and values are the main
    /// table's, the raw table stays reachable for the detailed mineral list.
    /// </summary>
    public class CuttingsQemscanLogSet : AbstractLog, ICuttingsMineralLog
    {
        public CuttingsQemscanLogMain Main { get; }
        public CuttingsQemscanRawLog Raw { get; }

        public override LogType Type => LogType.QemScan;
        public override Dictionary<string, double[]> Values => Main.Values;
        public override double[] DepthValues => Main.DepthValues;
        public override FloatRange DepthRange => Main.DepthRange;

        public CuttingsQemscanLogSet(CuttingsQemscanLogMain main, CuttingsQemscanRawLog raw)
            : base(main.FileName, main.WellboreName, main.NullValues, main.Units, null, main.ValuesString, string.Empty,
                UnitSystem.Metric)
        {
            Main = main;
            Raw = raw;
        }

        public override UnitType Unit(PlotSource source, IPlotItem item) => UnitType.Percentage;
    }
}
