using System;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Mineralogy
{
    /// <summary>
    /// A mineral of a cuttings analysis (XRD, QEMSCAN), named as in the log. Minerals have no
    /// chemical symbol, so Symbol is the name.
    /// </summary>
    public class Mineral : IPlotItem
    {
        public string Symbol => Name;
        public string Name { get; }
        public Color Color { get; }
        public PlotItemType ItemType => PlotItemType.Mineral;

        /// <summary>
        /// The name when it fits, else its first letters and a dot, e.g. "Quartz" gives "Quar."
        /// for 5.
        /// </summary>
        public string GetShortName(int maxNameLength)
        {
            return Name.Length <= maxNameLength ? Name : Name.Substring(0, Math.Max(0, maxNameLength - 1)) + ".";
        }
    }
}
