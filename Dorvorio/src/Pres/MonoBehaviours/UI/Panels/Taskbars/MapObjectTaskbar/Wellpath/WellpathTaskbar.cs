using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.Taskbars.MapObjectTaskbar.Wellpath
{
    /// <summary>
    /// Taskbar of the well view.
    /// </summary>
    public class WellpathTaskbar : MonoBehaviour
    {
        /// <summary>
        /// The CPI cut-off level the tubes are coloured by: net sand (shale volume cut-off), net
        /// reservoir (also porosity) or net pay (also water saturation).
        /// </summary>
        public enum CpiLevel
        {
            NetSand,
            Reservoir,
            Pay
        }
    }
}
