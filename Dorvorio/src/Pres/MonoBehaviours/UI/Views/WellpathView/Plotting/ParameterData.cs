using Dorvorio.Pres.Utils;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting
{
    /// <summary>
    /// The value range a plot's selection spans, shown beside its legend. None has no range.
    /// </summary>
    public class ParameterData
    {
        public static readonly ParameterData None = new ParameterData();

        public bool HasRange { get; }
        public FloatRange Range { get; }

        private ParameterData()
        {
        }
    }
}
