namespace Dorvorio.Shared.Models.Surfaces
{
    /// <summary>
    /// Grid size, depth range and extent of a surface. Stored as JSON in the feature property
    /// "SurfaceCoordinateUtilities"; a reader of the surface file fills it in a subclass.
    /// </summary>
    public class SurfaceCoordinateUtilities
    {
        /// <summary>
        /// Number of grid columns.
        /// </summary>
        public int MaxWidth { get; set; }

        /// <summary>
        /// Number of grid rows.
        /// </summary>
        public int MaxHeight { get; set; }

        public float MinValueDepth { get; set; }
        public float MaxValueDepth { get; set; }

        /// <summary>
        /// The extent in UTM metres as [minEasting, minNorthing, maxEasting, maxNorthing]; sent to
        /// the server as JSON with hillshade and contour requests.
        /// </summary>
        public double[] SurfaceBoundaries { get; set; }

        public override string ToString()
        {
            var bounds = SurfaceBoundaries == null ? "none" : string.Join(", ", SurfaceBoundaries);
            return $"Grid {MaxWidth} x {MaxHeight}, depth {MinValueDepth} to {MaxValueDepth}, bounds [{bounds}]";
        }
    }
}
