/*
 * Tag groupings: layers, fields, facilities and licences.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.Search.Search
{
    public enum TagGrouping
    {
        Layers,
        Fields,
        Facilities,
        Licences
    }
}
