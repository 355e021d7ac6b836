using System;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Elements;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting
{
    /// <summary>
    /// Display names, unit symbols and value limits used when plotting well data.
    /// </summary>
    public static class PlotUtility
    {
        /// <summary>
        /// Item types a scatter plot can take; element ratios are left out.
        /// </summary>
        public static readonly PlotItemType[] ScatterPlotTypes =
        {
            PlotItemType.MajorElement, PlotItemType.TraceElement, PlotItemType.Mineral, PlotItemType.Lithotype,
            PlotItemType.Organic, PlotItemType.Gamma, PlotItemType.PorPerm
        };

        /// <summary>
        /// Item types that are parts of a whole, so they can share a pie chart.
        /// </summary>
        public static readonly PlotItemType[] PieChartPlotTypes =
        {
            PlotItemType.MajorElement, PlotItemType.TraceElement, PlotItemType.Mineral, PlotItemType.Lithotype
        };

        public static string Name(PlotItemType type)
        {
            switch (type)
            {
                case PlotItemType.MajorElement: return "Major elements";
                case PlotItemType.TraceElement: return "Trace elements";
                case PlotItemType.RatioElement: return "Element ratios";
                case PlotItemType.Mineral: return "Minerals";
                case PlotItemType.Lithotype: return "Lithotypes";
                case PlotItemType.Organic: return "TOC";
                case PlotItemType.Gamma: return "Gamma ray";
                case PlotItemType.PorPerm: return "Porosity and permeability";
                case PlotItemType.Casing: return "Casing";
                case PlotItemType.BitSize: return "Bit size";
                case PlotItemType.Core: return "Cores";
                case PlotItemType.CorePhoto: return "Core photos";
                case PlotItemType.Chrono: return "Chronostratigraphy";
                case PlotItemType.ChronoSystem: return "System";
                case PlotItemType.ChronoSeries: return "Series";
                case PlotItemType.ChronoStage: return "Stage";
                default: return "None";
            }
        }

        public static string Name(RatioCategory category)
        {
            switch (category)
            {
                case RatioCategory.Sand: return "Sand";
                case RatioCategory.ShaleCarbonate: return "Shale and carbonate";
                case RatioCategory.BiogenicProd: return "Biogenic productivity";
                case RatioCategory.OrganicPres: return "Organic preservation";
                case RatioCategory.ProvDeposit: return "Provenance and deposition";
                default: return "Other";
            }
        }

        /// <summary>
        /// The operator written between the two elements of a ratio: "/" or "-".
        /// </summary>
        public static string GetSymbol(RatioFormula formula)
        {
            switch (formula)
            {
                case RatioFormula.Ratio: return "/";
                case RatioFormula.Difference: return "-";
                default: return string.Empty;
            }
        }

        public static string Symbol(UnitType unit)
        {
            switch (unit)
            {
                case UnitType.Percentage: return "%";
                case UnitType.Ppm: return "ppm";
                case UnitType.Gapi: return "gAPI";
                case UnitType.Micron: return "µm";
                case UnitType.Inch: return "in";
                case UnitType.Foot: return "ft";
                case UnitType.SqrM: return "m²";
                case UnitType.GSqrCm: return "g/cm³";
                case UnitType.Ohm: return "ohm.m";
                case UnitType.Md: return "mD";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Only a percentage has a fixed largest value (100).
        /// </summary>
        public static bool HasMaxValue(UnitType unit) => unit == UnitType.Percentage;

        /// <summary>
        /// The full scale of a unit: 100 %, 1000 ppm (the usual ceiling of trace elements), else 1.
        /// </summary>
        public static float UnitMaxValue(UnitType unit)
        {
            switch (unit)
            {
                case UnitType.Percentage: return 100f;
                case UnitType.Ppm: return 1000f;
                default: return 1f;
            }
        }

        /// <summary>
        /// NaN and the standard null value -999.25 mean "no value".
        /// </summary>
        public static bool IsNull(PlotItemType type, double value)
        {
            return double.IsNaN(value) || LogExtensions.IsNull(value);
        }
    }
}
