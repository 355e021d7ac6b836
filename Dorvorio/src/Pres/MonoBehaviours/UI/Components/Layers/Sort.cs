/*
 * Internal sort orders: alphabetical both ways, last updated, and permission.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Components.Layers
{
    internal enum Sort
    {
        AZ,
        ZA,
        LastUpdated,
        Permission
    }
}
