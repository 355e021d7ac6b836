/*
 * Checks a file's validity or parses it to GeoJSON given datum and UTM zone.
 */
using GeoJSON.Net.Feature;

namespace Dorvorio.IO.utils
{
    public interface IFileParser
    {
        IFileImportValidity CheckValidity(string path);
        
        FeatureCollection ParseFile(string path, string datum, int utmZone);
    }
}
