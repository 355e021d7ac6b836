using TMPro;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Map.Content.WellboreBar
{
    /// <summary>
    /// One bar of a wellbore stratigraphy stack: the bar mesh, coloured per unit, and its label.
    /// </summary>
    public class BarVisualization : MonoBehaviour
    {
        public Renderer Bar;
        public TMP_Text Label;
    }
}
