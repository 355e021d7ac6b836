namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView
{
    /// <summary>
    /// Coloring styles for the wellpath view. A second ColoringType exists in Widgets.
    /// </summary>
    public enum ColoringType
    {
        None,       // No major coloring on model -> Use distinct symbols to further distinguish types
        Edge,       // Coloring of the outline/edge
        Fill        // Coloring of whole coin (incl. outline or not)
    }
}
