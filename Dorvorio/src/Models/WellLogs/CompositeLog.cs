/*
 * Narrows a parsed well log to a fixed set of composite curves: gamma ray, caliper, density,
 * neutron, sonic and four resistivities. Parse reads the file through GenericLog.Parse, finds the
 * depth curve and hands everything to the constructor. The constructor renames common LAS
 * mnemonics to the composite keys and keeps only curves whose key is in AllKeys. AvailableItems
 * and GetAvailableData offer the kept curves as plot items, and Unit gives each one's unit.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;
using Dorvorio.Pres.Utils;
using JetBrains.Annotations;
using UnityEngine;
using Dorvorio.Core.Util;

namespace Dorvorio.Models.WellLogs
{
    public class CompositeLog : AbstractLog, IPlotDataLog
    {
        public const string GammaRayKey = "GR";
        public const string CaliperKey = "CALI";
        public const string DensityKey = "DEN";
        public const string NeutronKey = "NEU";
        public const string SonicKey = "SONIC";
        public const string DeepResistivityKey = "RDEP";
        public const string RMEDKey = "RMED";
        public const string RSHAKey = "RSHA";
        public const string RMICKey = "RMIC";

        public override LogType Type { get; }
        /// <summary>
        /// Overrides the base property with its own dictionary, so the base constructor's
        /// assignment is not seen through Values. Only the curves the constructor adds here are
        /// seen, and the depth curve is not among them.
        /// </summary>
        public override Dictionary<string, double[]> Values { get; } = new();
        public PlotInputType[] InputTypes { get; } = new[] { PlotInputType.Selection };
        /// <summary>
        /// Static and reassigned by every constructor call, so it holds the null values of the most
        /// recently built CompositeLog.
        /// </summary>
        public static double[] GenericNullValues { get; private set; } = new double[] { };

        /// <summary>
        /// A new array on each read; its order sets the order of AvailableItems.
        /// </summary>
        public string[] AllKeys
        {
            get
            {
                return new[]
                    { GammaRayKey, CaliperKey, DensityKey, NeutronKey, SonicKey, DeepResistivityKey, RMEDKey, RSHAKey, RMICKey };
            }
        }

        public CompositeLog(string fileName, string wellboreName, double[] nullValues, Dictionary<string, string> units,
            Dictionary<string, double[]> values, Dictionary<string, string[]> valuesString, string depthKey,
            UnitSystem depthUnitSystem, LogType type) : base(fileName, wellboreName, nullValues, units, values,
            valuesString, depthKey, depthUnitSystem)
        {
            string TryMapKey(string key)
            {
                switch (key)
                {
                    case "DT": return SonicKey;
                    // The key is matched exactly as given, without surrounding spaces.
                    case "ILD": return DeepResistivityKey;
                    case "NPHI": return NeutronKey;
                    case "RHOB": return DensityKey;
                    default: return key;
                }
            }

            GenericNullValues = nullValues;
            Type = type;

            // Curves not in AllKeys, such as the depth curve, are dropped. Two curves mapping to
            // one key, for example DT and SONIC, make Dictionary.Add throw.
            foreach (var keyValuePair in values)
            {
                var parsedKey = TryMapKey(keyValuePair.Key);
                if (AllKeys.Contains(parsedKey))
                {
                    Values.Add(parsedKey, keyValuePair.Value);
                }
            }
        }

        /// <summary>
        /// Lazy: items come as the caller enumerates, in AllKeys order, and a key CompositeLibrary
        /// can't resolve is logged and skipped.
        /// </summary>
        public IEnumerable<CompositeItem> AvailableItems()
        {
            foreach (var key in AllKeys)
            {
                if (Values.ContainsKey(key))
                {
                    var parsedItem = CompositeLibrary.ParseBySymbol(key);
                    if (parsedItem != null)
                    {
                        yield return parsedItem;
                    }
                    else
                    {
                        Debug.LogError($"Can't find composite item: {key}");
                    }
                }
            }
        }

        public override UnitType Unit(PlotSource source, IPlotItem item)
        {
            // A null item has no unit; otherwise the symbol picks it, and symbols outside the
            // composite keys give None.
            if (item == null)
                return UnitType.None;

            return item.Symbol switch
            {
                GammaRayKey => UnitType.Gapi,
                CaliperKey => UnitType.Inch,
                DensityKey => UnitType.GSqrCm,
                NeutronKey => UnitType.SqrM,
                SonicKey => UnitType.Foot,
                DeepResistivityKey => UnitType.Ohm,
                RMEDKey => UnitType.Ohm,
                RSHAKey => UnitType.Ohm,
                RMICKey => UnitType.Ohm,
                _ => UnitType.None
            };
        }

        private static string GetDepthKey(Dictionary<string, double[]> values)
        {
            var depthKeys = new[] { "DEPT", "DEPTH" };
            // Matches DEPT or DEPTH exactly, case included, unlike LogExtensions.FindDepthKey.
            // With neither present, the empty key makes the base constructor leave depth empty.
            foreach (var key in values.Keys)
                if (depthKeys.Contains(key))
                    return key;
            Debug.LogError("Missing depth-key for composite log");
            return string.Empty;
        }

        public static CompositeLog Parse(string fileName, string logRaw)
        {
            // GenericLog.Parse has already converted imperial depths, so DepthUnitSystem is
            // Metric here.
            var genericLog = GenericLog.Parse(fileName, logRaw);
            var wellbore = genericLog.WellboreName;
            // Passes GenericLog's own Values dictionary, so the base constructor reads the depth
            // curve already stored there.
            return new CompositeLog(fileName, wellbore, genericLog.NullValues, genericLog.Units, genericLog.Values,
                genericLog.ValuesString, GetDepthKey(genericLog.Values), genericLog.DepthUnitSystem, genericLog.Type);
        }

        public Dictionary<string, IEnumerable<IPlotItem>> GetAvailableData(PlotItemType plotItemType)
        {
            // plotItemType is not used; every available item goes into one group named All.
            return new Dictionary<string, IEnumerable<IPlotItem>>()
            {
                { "All", AvailableItems() }
            };
        }
    }

    public class CompositeLogs
    {
        public List<CompositeLog> Logs { get; set; }

        public void ParseLog(string t)
        {
            // NaN is passed to the reader, the parsed log is cast to CompositeLog, and Logs must
            // be set before the first call.
            var reader = new Dorvorio.IO.LAS.LasReader(double.NaN);
            var log = reader.ParseLasFromTextStream(t) as CompositeLog;
            Logs.Add(log);
        }
    }
}
