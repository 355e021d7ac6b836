using System.Collections.Generic;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;

namespace Dorvorio.Models.WellLogs
{
    /// <summary>
    /// A log that offers its own plot items, grouped by a label.
    /// </summary>
    public interface IPlotDataLog
    {
        PlotInputType[] InputTypes { get; }
        Dictionary<string, IEnumerable<IPlotItem>> GetAvailableData(PlotItemType plotItemType);
    }
}
