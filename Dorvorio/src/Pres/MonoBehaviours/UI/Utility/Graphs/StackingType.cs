namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Graphs
{
    /// <summary>
    /// How stacked bars are grouped.
    /// </summary>
    public enum StackingType
    {
        Linear,           // Stacked vertically and generically
        SeriesName        // Using d_name of reference AttributeTable for stackedbars
    }
}
