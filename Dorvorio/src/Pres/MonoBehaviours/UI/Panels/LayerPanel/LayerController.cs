using Dorvorio.Pres.Layers;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.LayerPanel
{
    /// <summary>
    /// Ties a UI element to the map layer whose quick settings it opens.
    /// </summary>
    public class LayerController : MonoBehaviour
    {
        public SubLayer SubLayer { get; private set; }
    }
}
