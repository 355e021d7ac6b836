/*
 * Bundles category labels and two E2ChartData series lists as input for a well zone chart.
 */
using System.Collections.Generic;
using E2C;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.GraphPanel
{
    public class WellZoneGraphData
    {
        /// <summary>
        /// Each list starts empty rather than null, but public setters let callers replace it.
        /// </summary>
        public List<string> Categories { get; set; } = new List<string>();
        public List<E2ChartData.Series> Series { get; set; } = new List<E2ChartData.Series>();
        public List<E2ChartData.Series> ScatterSeries { get; set; } = new List<E2ChartData.Series>();
    }
}
