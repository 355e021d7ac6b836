namespace Dorvorio.Pres.MonoBehaviours.UI.Canvases.MainCanvasUtility
{
    /// <summary>
    /// The action to run from the main canvas.
    /// </summary>
    public enum ActionType
    {
        None,
        OpenFolder,
        Error //for debugging and QA
    }
}
