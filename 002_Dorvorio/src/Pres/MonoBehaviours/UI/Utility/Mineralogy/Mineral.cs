using System;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Mineralogy
{
    /// <summary>
    /// A mineral of a cuttings analysis (XRD, QEMSCAN), named as in the log. Minerals have no
    /// chemical symbol, so Symbol is the name. Equal by name.
    /// </summary>
    public class Mineral : IPlotItem, IEquatable<Mineral>
    {
        public string Symbol => Name;
        public string Name { get; }
        public Color Color { get; }
        public PlotItemType ItemType => PlotItemType.Mineral;

        public Mineral(string name, Color color)
        {
            Name = name;
            Color = color;
        }

        /// <summary>
        /// The name when it fits, else its first letters and a dot, e.g. "Quartz" gives "Quar."
        /// for 5.
        /// </summary>
        public string GetShortName(int maxNameLength)
        {
            return Name.Length <= maxNameLength ? Name : Name.Substring(0, Math.Max(0, maxNameLength - 1)) + ".";
        }

        public bool Equals(Mineral other) => other != null && Name == other.Name;
        public override bool Equals(object obj) => Equals(obj as Mineral);
        public override int GetHashCode() => Name != null ? Name.GetHashCode() : 0;
    }
}
