using System.Collections.Generic;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MapObjects.WellboreData;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView
{
    /// <summary>
    /// One wellbore shown in the well view, with the lab (cuttings) logs attached to it.
    /// </summary>
    public class WellpathViewer : MonoBehaviour
    {
        /// <summary>
        /// One line of the hover tooltip: a name, its value text and a colour swatch.
        /// </summary>
        public struct TooltipData
        {
            public string Name;
            public string Value;
            public Color Color;
        }

        public LogInfoCollection LanmedexData { get; private set; }
        public IEnumerable<PlotSource> LanmedexPlotSources => LanmedexData.PlotSources;
    }
}
