using System.Collections.Generic;
using EGIS.ShapeFileLib;

namespace Dorvorio.IO.utils
{
    /// <summary>
    /// Result of a pre-import check. The defaults describe an invalid, empty file until a checker
    /// fills the fields in.
    /// </summary>
    public class FileImportValidity
    {
        /// <summary>
        /// File location of Validity check
        /// (Can be folder etc, depends on file type)
        /// </summary>
        public List<string> FilePath { get; set; }
        /// <summary>
        /// Validity status
        /// </summary>
        public bool IsValid { get; set; }
        /// <summary>
        /// If the file has a project file (Like .prj for shapefiles)
        /// </summary>
        public bool HasProjectFile { get; set; }
        /// <summary>
        /// Total Number of particles / areas in file
        /// </summary>
        public int NumberOfEntries { get; set; }
        /// <summary>
        /// The type of geometry in the file
        /// </summary>
        public ShapeType GeometryType { get; set; }
        /// <summary>
        /// If any of the coordinates are UTM coordinates and not lat and long
        /// </summary>
        public bool IsUtmCoordinates { get; set; }
        /// <summary>
        /// The full coordinate system WKT.
        /// </summary>
        public string CoordinateSystemWKT { get; set; }
        
        public FileImportValidity()
        {
            FilePath = new List<string>();
            IsValid = false;
            HasProjectFile = false;
            NumberOfEntries = 0;
            // Left as NullShape by GeoJsonParser when features mix geometry types or the type has
            // no mapping.
            GeometryType = ShapeType.NullShape;
            IsUtmCoordinates = false;
            // Empty until a checker sets it. GeoJsonParser puts a notice text here when the file
            // has no CRS.
            CoordinateSystemWKT = "";
        }
    }
}
