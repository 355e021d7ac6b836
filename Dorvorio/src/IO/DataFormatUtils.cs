using System.IO;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.IO
{
    public static class DataFormatUtils
    {
        /// <summary>
        /// Maps a file name's extension (any case) to its data format; ".las" is a log file and an
        /// unknown extension is Binary.
        /// </summary>
        public static DataFormat GetDataFormatFromFileExtension(string fileName)
        {
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".csv": return DataFormat.Csv;
                case ".json":
                case ".geojson": return DataFormat.Json;
                case ".shp": return DataFormat.Shapefile;
                case ".xyz": return DataFormat.Xyz;
                case ".dev": return DataFormat.Dev;
                case ".las": return DataFormat.GeoLogFile;
                default: return DataFormat.Binary;
            }
        }
    }
}
