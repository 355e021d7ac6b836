/*
 * Categories of data, where Visualizable, not NotSet, is the default value zero.
 */
namespace Dorvorio.Shared.Models.Internal.DataManagement
{
    public enum DataKind
    {
        Visualizable,
        NonVisualizable,
        NotSet,
        Layer,
        MapObject
    }
}
