using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Utility
{
    /// <summary>
    /// A view's overlay over the whole screen; the main canvas shows the well view's one only in
    /// that view.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScreenOverlay : MonoBehaviour
    {
    }
}
