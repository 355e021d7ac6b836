namespace Dorvorio.Shared.Models.Surfaces
{
    /// <summary>
    /// Raster metadata as GDAL reports it for a surface image: driver, files, size ("columns,rows"),
    /// corner coordinates ("x, y" text) and the first band's depth range.
    /// </summary>
    public class GdalMetaData
    {
        public string Driver { get; set; }
        public string Files { get; set; }
        public string Size { get; set; }
        public CornerCoordinatesClass CornerCoordinates { get; set; }
        public double Band1_Statistics_Min { get; set; }
        public double Band1_Statistics_Max { get; set; }

        /// <summary>
        /// Each corner and the centre as "x, y".
        /// </summary>
        public class CornerCoordinatesClass
        {
            public string UpperLeft { get; set; }
            public string LowerLeft { get; set; }
            public string UpperRight { get; set; }
            public string LowerRight { get; set; }
            public string Center { get; set; }
        }
    }
}
