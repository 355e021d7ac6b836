namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Graphs
{
    /// <summary>
    /// Which side the placeable is put on.
    /// </summary>
    public enum GraphAlignment   // Horizontal positioning of placeable
    {
        Right,
        Left,
    }
}
