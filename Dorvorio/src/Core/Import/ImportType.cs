namespace Dorvorio.Core.Import
{
    /// <summary>
    /// Where imported data comes from: a file the user picks, geometry already on the map, or a
    /// deep link.
    /// </summary>
    public enum ImportType
    {
        None,
        File,
        GenericFeature,
        DeepLink
    }
}
