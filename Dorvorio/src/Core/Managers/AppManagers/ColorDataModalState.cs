namespace Dorvorio.Core.Managers.AppManagers
{
    /// <summary>
    /// The tab the colour modal shows: attributes mapped to colour sections (the default), the
    /// mapping layers of a section, or the colour library.
    /// </summary>
    public enum ColorDataModalState
    {
        AttributeMapping,
        MappingLayers,
        ViewingLibrary
    }
}
