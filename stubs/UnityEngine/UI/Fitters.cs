// Plain stand-in for Unity UI's ContentSizeFitter and AspectRatioFitter: settings as values.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained,
            PreferredSize
        }

        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode
        {
            FitInParent,
            EnvelopeParent
        }

        /// <summary>
        /// Defaults to FitInParent here; Unity defaults to None.
        /// </summary>
        public AspectMode aspectMode { get; set; }
        public float aspectRatio { get; set; } = 1;
    }
}
