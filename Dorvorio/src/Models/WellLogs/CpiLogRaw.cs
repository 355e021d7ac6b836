using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Util;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;

namespace Dorvorio.Models.WellLogs
{
    /// <summary>
    /// A CPI log read from LAS or DEV; the curves PHIE, SWE and VSH are found in any case. The
    /// depth is the DEPT, DEPTH or MD curve.
    /// </summary>
    public class CpiLogRaw : AbstractLog, ICpiLog
    {
        public const string PhieKey = "PHIE";
        public const string SweKey = "SWE";
        public const string VshKey = "VSH";

        /// <summary>
        /// Shared stand-in for a well without a CPI log: no curves, every array empty.
        /// </summary>
        public static readonly CpiLogRaw NoneExisting = new CpiLogRaw();

        public override LogType Type => LogType.Cpi;
        public bool HasPhie => Phie.Length > 0;
        public float[] Phie => Curve(PhieKey);
        public float[] Swe => Curve(SweKey);
        public float[] Vsh => Curve(VshKey);

        private CpiLogRaw() { }

        public CpiLogRaw(string source, string wellboreName, double[] nullValues, Dictionary<string, string> units,
            Dictionary<string, double[]> values, UnitSystem depthUnitSystem)
            : base(source, wellboreName, nullValues, units, values, null, LogExtensions.FindDepthKey(values), depthUnitSystem)
        {
        }

        public override UnitType Unit(PlotSource source, IPlotItem item) => UnitType.Ratio;

        /// <summary>
        /// The curve as floats with null samples as NaN; empty when the log lacks it.
        /// </summary>
        private float[] Curve(string key)
        {
            var pair = Values.FirstOrDefault(v => string.Equals(v.Key, key, StringComparison.OrdinalIgnoreCase));
            return pair.Value == null
                ? Array.Empty<float>()
                : pair.Value.Select(v => IsNull(v) ? float.NaN : (float) v).ToArray();
        }
    }
}
