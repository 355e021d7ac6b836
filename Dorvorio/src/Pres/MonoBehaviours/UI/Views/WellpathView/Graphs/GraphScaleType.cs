namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Graphs
{
    /// <summary>
    /// With a logarithmic scale the minimum must be above zero, because log of zero or less is
    /// undefined.
    /// </summary>
    public enum GraphScaleType
    {
        Linear,         // Scale relative or absolute. Depending on PlotMinMax
        Logarithmic     // REQUIRES MIN > 0
    }
}
