using Dorvorio.Pres.Theme;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Graphs
{
    /// <summary>
    /// Shows a graph model with Graph Maker. A pie graph is made on the first model that has data;
    /// without data the graph is hidden.
    /// </summary>
    public class WMG_GraphRenderer : MonoBehaviour
    {
        public WMG_Pie_Graph PieGraph { get; private set; }
        public PieGraphModel PieModel { get; private set; }
        public bool ShowLegend { get; private set; }
        public bool ShowValues { get; private set; }

        public void InitPieGraph(PieGraphModel model, bool showLegend, bool showValues)
        {
            PieModel = model;
            ShowLegend = showLegend;
            ShowValues = showValues && !model.HideLabels;

            if (model.HasData && PieGraph == null)
                PieGraph = gameObject.AddComponent<WMG_Pie_Graph>();
            if (PieGraph != null)
                PieGraph.enabled = model.HasData;
        }

        /// <summary>
        /// The slices take their colours from the model, so the theme changes nothing here.
        /// </summary>
        public void SetTheme(IUiStyle style)
        {
        }
    }
}
