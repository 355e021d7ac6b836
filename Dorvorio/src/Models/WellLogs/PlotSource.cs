using System;

namespace Dorvorio.Models.WellLogs
{
    /// <summary>
    /// A plottable input: the file it comes from, the item type it plots and how items are picked.
    /// Compared by value, so a stored source matches the one rebuilt from the same file.
    /// </summary>
    [Serializable]
    public readonly struct PlotSource
    {
        public FileData FileData { get; }
        public PlotItemType ItemType { get; }
        public PlotInputType InputType { get; }

        public PlotSource(FileData fileData, PlotItemType itemType, PlotInputType inputType)
        {
            FileData = fileData;
            ItemType = itemType;
            InputType = inputType;
        }

        /// <summary>
        /// No file and no item type.
        /// </summary>
        public static PlotSource Empty => new PlotSource(new FileData(LogType.None, string.Empty, string.Empty),
            PlotItemType.None, PlotInputType.Selection);
    }
}
