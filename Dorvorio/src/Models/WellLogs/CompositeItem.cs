using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;
using UnityEngine;

namespace Dorvorio.Models.WellLogs
{
    /// <summary>
    /// One curve of a composite log, named by its mnemonic.
    /// </summary>
    public class CompositeItem : IPlotItem
    {
        public string Symbol { get; }
        public string Name { get; }
        public Color Color { get; }
        public PlotItemType ItemType { get; }

        public CompositeItem(string symbol, string name, Color color, PlotItemType itemType)
        {
            Symbol = symbol;
            Name = name;
            Color = color;
            ItemType = itemType;
        }
    }
}
