namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Graphs
{
    /// <summary>
    /// Sets how positive and negative values map onto the axes.
    /// </summary>
    public enum PlotDirection
    {
        Standard,           // Positive = right/up, negative = left/down.. using current axis directions to project them
        ForcePositive,      // Positive always highest, depending on axis direction
        ForceNegative,      // Negative always highest, depending on axis direction
        Inverse             // Positive = left/down, negative = right/up .. using current axis directions to project them
    }
}
