/*
 * Target driven by a selection widget: it holds the current plot item selection with its mode and
 * source, accepts new selections, and reports value ratios, grouped available data and metadata.
 */
using System.Collections.Generic;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Widgets
{
    public interface ISelectionTarget
    {
        IEnumerable<IPlotItem> Selection { get; }
        SelectionType SelectionType { get; }
        PlotSource Source { get; }

        void SetIsUserIndicator(bool isUser);
        /// <summary>
        /// The parameters argument defaults to null, so callers may leave it out.
        /// </summary>
        void SetSelection(IEnumerable<IPlotItem> selection, object parameters = null);
        Dictionary<IPlotItem, float> GetValueRatios();
        Dictionary<string, IEnumerable<IPlotItem>> GetAvailableData();

        IPlottableMetaData Data { get; }
    }
}
