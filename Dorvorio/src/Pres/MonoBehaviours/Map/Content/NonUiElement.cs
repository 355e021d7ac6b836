using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Map.Content
{
    /// <summary>
    /// Base of the elements drawn in the world among the map content rather than on a UI canvas.
    /// </summary>
    public abstract class NonUiElement : MonoBehaviour
    {
    }
}
