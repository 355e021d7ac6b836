using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility
{
    /// <summary>
    /// Drop shadow under free-floating panels, the taskbar and sidebars. The theme sets its colour;
    /// panels turn it off while docked.
    /// </summary>
    public class SoftShadow : Shadow
    {
    }
}
