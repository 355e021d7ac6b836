/*
 * Existence states; Loaded is 0, so a freshly created value reads as Loaded.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Components.Layers
{
    public enum ExistenceState
    {
        Loaded,
        Template,
        NotInteractible,
        Uploading
    }
}
