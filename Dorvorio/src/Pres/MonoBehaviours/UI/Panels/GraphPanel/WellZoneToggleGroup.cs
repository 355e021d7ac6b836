using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.GraphPanel
{
    /// <summary>
    /// The list of wellbore toggles (LabeledWellboreToggle) in a graph panel's side panel.
    /// </summary>
    public class WellZoneToggleGroup : MonoBehaviour
    {
    }
}
