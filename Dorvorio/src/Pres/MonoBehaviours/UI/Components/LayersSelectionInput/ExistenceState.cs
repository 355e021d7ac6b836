/*
 * States of a layer entry, plus an internal A-to-Z or Z-to-A sort order.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Components.LayersSelectionInput
{
    public enum ExistenceState
    {
        Loaded,
        Template,
        NotInteractible,
        Uploading
    }

    internal enum Sort
    {
        AZ, 
        ZA
    }
}
