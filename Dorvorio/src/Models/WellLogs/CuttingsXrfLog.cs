/*
 * Represents a cuttings XRF log and lists the oxides and elements such a log can hold. Oxide
 * builds each oxide from its cation, the cation count and the oxygen count; SiO2, for example,
 * becomes a MajorElement with Silicon 1 and Oxygen 2. Parse reads any file through GenericLog and
 * copies its parts into a new CuttingsXrfLog. The constructor locates the depth column with
 * LogExtensions.FindDepthKey. Unit picks the unit from the plot item, falling back to the source's
 * item type when no item is given.
 */
using System.Collections.Generic;
using Dorvorio.Core.Util;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Elements;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.PeriodicTableUtils;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;

namespace Dorvorio.Models.WellLogs
{
    /// <summary>
    /// Cuttings XRF log: one curve per element symbol (ppm) or oxide (weight percent). The
    /// molecules and elements an XRF analysis reports are listed here; their colours mix the
    /// colours of their atoms.
    /// </summary>
    public class CuttingsXrfLog : AbstractLog, ICuttingsXrfLog
    {
        /// <summary>
        /// These fields must stay above AvailableMolecules: static initializers run in text order,
        /// so the array would hold nulls if it came first.
        /// </summary>
        public static readonly MajorElement SiO2 = Oxide("SiO2", PeriodicTable.Silicon, 1, 2);
        public static readonly MajorElement TiO2 = Oxide("TiO2", PeriodicTable.Titanium, 1, 2);
        public static readonly MajorElement Al2O3 = Oxide("Al2O3", PeriodicTable.Aluminum, 2, 3);
        public static readonly MajorElement Fe2O3 = Oxide("Fe2O3", PeriodicTable.Iron, 2, 3);
        public static readonly MajorElement MnO = Oxide("MnO", PeriodicTable.Manganese, 1, 1);
        public static readonly MajorElement MgO = Oxide("MgO", PeriodicTable.Magnesium, 1, 1);
        public static readonly MajorElement CaO = Oxide("CaO", PeriodicTable.Calcium, 1, 1);
        public static readonly MajorElement Na2O = Oxide("Na2O", PeriodicTable.Sodium, 2, 1);
        public static readonly MajorElement K2O = Oxide("K2O", PeriodicTable.Potassium, 2, 1);
        /// <summary>
        /// P2O5 passes 2 and 5: cation count first, then oxygens, matching the subscripts of the
        /// formula.
        /// </summary>
        public static readonly MajorElement P2O5 = Oxide("P2O5", PeriodicTable.Phosphorus, 2, 5);

        public static readonly MajorElement[] AvailableMolecules =
            { SiO2, TiO2, Al2O3, Fe2O3, MnO, MgO, CaO, Na2O, K2O, P2O5 };

        /// <summary>
        /// Listed in rising atomic number, from sodium to uranium, with Balance last.
        /// </summary>
        public static readonly TraceElement[] AvailableElements =
        {
            PeriodicTable.Sodium, PeriodicTable.Magnesium, PeriodicTable.Aluminum, PeriodicTable.Silicon,
            PeriodicTable.Phosphorus, PeriodicTable.Sulfur, PeriodicTable.Chlorine, PeriodicTable.Potassium,
            PeriodicTable.Calcium, PeriodicTable.Scandium, PeriodicTable.Titanium, PeriodicTable.Vanadium,
            PeriodicTable.Chromium, PeriodicTable.Manganese, PeriodicTable.Iron, PeriodicTable.Cobalt,
            PeriodicTable.Nickel, PeriodicTable.Copper, PeriodicTable.Zinc, PeriodicTable.Gallium,
            PeriodicTable.Arsenic, PeriodicTable.Rubidium, PeriodicTable.Strontium, PeriodicTable.Yttrium,
            PeriodicTable.Zirconium, PeriodicTable.Niobium, PeriodicTable.Molybdenum, PeriodicTable.Barium,
            PeriodicTable.Lanthanum, PeriodicTable.Cerium, PeriodicTable.Hafnium, PeriodicTable.Lead,
            PeriodicTable.Thorium, PeriodicTable.Uranium, PeriodicTable.Balance
        };

        public override LogType Type => LogType.Xrf;

        /// <summary>
        /// The depth column's key is chosen by LogExtensions.FindDepthKey from values alone, inside
        /// the base-constructor call; units and string values are passed on unchanged.
        /// </summary>
        public CuttingsXrfLog(string fileName, string wellboreName, double[] nullValues, Dictionary<string, string> units,
            Dictionary<string, double[]> values, Dictionary<string, string[]> valuesString, UnitSystem depthUnitSystem)
            : base(fileName, wellboreName, nullValues, units, values, valuesString, LogExtensions.FindDepthKey(values),
                depthUnitSystem)
        {
        }

        /// <summary>
        /// Reads the file by its extension (LAS, DEV or CSV).
        /// </summary>
        public static CuttingsXrfLog Parse(string fileName, string text)
        {
            // The text is parsed once as a generic log; only its parsed parts are kept, not the
            // GenericLog itself.
            var log = GenericLog.Parse(fileName, text);
            return new CuttingsXrfLog(fileName, log.WellboreName, log.NullValues, log.Units, log.Values,
                log.ValuesString, log.DepthUnitSystem);
        }

        /// <summary>
        /// Oxides in weight percent, elements in ppm, ratios unitless.
        /// </summary>
        public override UnitType Unit(PlotSource source, IPlotItem item)
        {
            // item wins over source when both are given. Example: item null and source.ItemType
            // TraceElement gives Ppm; an item of type MajorElement gives Percentage whatever the
            // source says.
            switch (item?.ItemType ?? source.ItemType)
            {
                case PlotItemType.MajorElement: return UnitType.Percentage;
                case PlotItemType.TraceElement: return UnitType.Ppm;
                case PlotItemType.RatioElement: return UnitType.Ratio;
                // Any other item type has no unit.
                default: return UnitType.None;
            }
        }

        /// <summary>
        /// Each call makes a new dictionary, so every oxide owns its own composition map.
        /// </summary>
        private static MajorElement Oxide(string symbol, TraceElement cation, int cations, int oxygens)
        {
            return new MajorElement(symbol, new Dictionary<TraceElement, int>
            {
                { cation, cations },
                { PeriodicTable.Oxygen, oxygens }
            });
        }
    }
}
