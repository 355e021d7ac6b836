namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Graphs
{
    /// <summary>
    /// Whether every plotted series is stacked in one column per tick, or each profile set gets
    /// its own column for comparison.
    /// </summary>
    public enum StackGroups
    {
        StackAll,
        CompareProfileSets
    }
}
