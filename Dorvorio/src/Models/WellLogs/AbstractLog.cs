/*
 * Holds one well log's curves by name, with its null markers, units and a depth curve picked out
 * by key. The constructor turns missing collections into empty ones. When the depth key is found,
 * it stores that curve as DepthValues and DepthRange, switching imperial depths to metric.
 * Subclasses supply the log type and the unit for each plotted item. IsNull and CheckForNullValue
 * let readers of the curves treat the log's own null markers and NaN alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Util;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;
using Dorvorio.Pres.Utils;
using Sirenix.Utilities;
using UnityEngine;

namespace Dorvorio.Models.WellLogs
{
    public abstract class AbstractLog : ILog, IPlottableMetaData
    {
        public string FileName { get; set; }
        public string WellboreName { get; }
        public double[] NullValues { get; }
        public Dictionary<string, string> Units { get; }
        public virtual Dictionary<string, double[]> Values { get; } = new ();
        /// <summary>
        /// Counts the curves in Values, which is virtual, so a subclass that overrides Values
        /// decides what counts as data.
        /// </summary>
        public bool HasData => Values?.Count > 0;
        /// <summary>
        /// Zero when the constructor found no depth curve, since DepthValues then stays empty.
        /// </summary>
        public int RowCount => DepthValues.Length;
        public virtual double[] DepthValues { get; } = Array.Empty<double>();
        public virtual FloatRange DepthRange { get; }
        public UnitSystem DepthUnitSystem { get; }

        public Dictionary<string, string[]> ValuesString { get; }
        public abstract LogType Type { get; }
        public abstract UnitType Unit(PlotSource source, IPlotItem item);
        public virtual string OverrideName(PlotSource source, IPlotItem item)
        {
            // By default the item's own name is used unchanged; subclasses may override this to
            // relabel.
            return item.Name;
        }


        /// <summary>
        /// Leaves NullValues, Units and ValuesString null; only Values and DepthValues get their
        /// empty defaults.
        /// </summary>
        protected AbstractLog() { }
        
        protected AbstractLog(string fileName, string wellboreName, double[] nullValues, Dictionary<string, string> units, Dictionary<string, double[]> values, Dictionary<string, string[]> valuesString, string depthKey, UnitSystem depthUnitSystem)
        {
            FileName = fileName;
            WellboreName = wellboreName;
            NullValues = nullValues ?? Array.Empty<double>();
            Units = units ?? new Dictionary<string, string>();
            Values = values ?? new Dictionary<string, double[]>();
            ValuesString = valuesString ?? new Dictionary<string, string[]>();
            DepthUnitSystem = depthUnitSystem;
            // Depth is only taken when values has entries and contains depthKey; otherwise
            // DepthValues stays empty and DepthRange keeps its default.
            if (values != null && values.Count >0)
            {
                if (values.TryGetValue(depthKey, out var depthValues))
                {
                    // Imperial depths are converted to metres and written back into the caller's
                    // dictionary, so depth is metric from here on and the log says so; a log built
                    // again from these values does not convert them twice.
                    if (DepthUnitSystem.Equals(UnitSystem.Imperial))
                    {
                        var depthValuesMeters = depthValues.ToList().FeetToMeters().ToArray();
                        DepthValues = depthValuesMeters;
                        DepthRange = DepthValues.ValueRange();
                        //update values dictionary to hold metric values
                        values[depthKey] = depthValuesMeters;
                        DepthUnitSystem = UnitSystem.Metric;
                    }
                    else
                    {
                        DepthValues = depthValues;
                        DepthRange = DepthValues.ValueRange();
                    }
                }
            }
        }

        /// <summary>
        /// Null samples are replaced with LogExtensions.StandardNullValue.
        /// </summary>
        public double CheckForNullValue(double input)
        {
            // With NullValues {-999.25}, both -999.25 and NaN come back as StandardNullValue,
            // while 12.5 comes back unchanged.
            if (!IsNull(input))
                return input;
            return LogExtensions.StandardNullValue;
        }

        public bool IsNull(double value)
        {
            // NaN counts as null even when NullValues doesn't list it; any other value must equal
            // a listed marker exactly.
            return double.IsNaN(value) || NullValues.Any(n => n.Equals(value));
        }
    }
}
