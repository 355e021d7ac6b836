using UnityEngine;

namespace Dorvorio.Surfaces
{
    /// <summary>
    /// The colour gradients a surface can be drawn with, in the order the settings list them; one
    /// plain gradient unless the inspector gives others.
    /// </summary>
    public class SurfaceGradients : MonoBehaviour
    {
        public Gradient[] gradient = { new Gradient() };
    }
}
