namespace Dorvorio.Core.Import
{
    /// <summary>
    /// Kind of file being imported, which decides the file dialog, the validation and the parser.
    /// </summary>
    public enum ImportFileType
    {
        Unknown,
        ShapeFile,
        GeoJson,
        Json,
        Las,
        Surface,
        Attachment,
        ProductionProfile
    }
}
