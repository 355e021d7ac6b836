// Stand-in for Michsky's Modern UI Pack: the looping loading bar, the progress bar and the gradient
// effect, as plain components holding their values (nothing is drawn or animated).
using UnityEngine;

namespace Michsky.UI.ModernUIPack
{
    /// <summary>Looping (indeterminate) loading bar; shown and hidden through its GameObject.</summary>
    public class UIManagerProgressBarLoop : MonoBehaviour
    {
    }

    /// <summary>Progress bar; speed is how fast it would fill.</summary>
    public class ProgressBar : MonoBehaviour
    {
        public float speed;
    }
}

namespace UnityEngine.UI.Michsky.UI.ModernUIPack
{
    /// <summary>Gradient effect over a graphic: keeps its gradient; enabled switches it on or off.</summary>
    public class UIGradient : MonoBehaviour
    {
        public Gradient EffectGradient = new Gradient();
    }
}
