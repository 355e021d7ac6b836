/*
 * Describes whether a file can be imported and, using the shapefile library's type, what geometry
 * and coordinate system it holds.
 */
using EGIS.ShapeFileLib;

namespace Dorvorio.IO.utils
{
    public interface IFileImportValidity
    {
        string FilePath { get; set; }
        bool IsValid { get; set; }
        bool HasProjectFile { get; set; }
        int NumberOfEntries { get; set; }
        ShapeType GeometryType { get; set; }
        bool IsUtmCoordinates { get; set; }
        string CoordinateSystemWKT { get; set; }
    }
}
