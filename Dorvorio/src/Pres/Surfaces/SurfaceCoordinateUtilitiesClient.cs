using Dorvorio.Shared.Models.Surfaces;

namespace Dorvorio.Pres.Surfaces
{
    /// <summary>
    /// Grid size, depth range and extent read from a ZMAP+ header.
    /// </summary>
    public class SurfaceCoordinateUtilitiesClient : SurfaceCoordinateUtilities
    {
        public SurfaceCoordinateUtilitiesClient(ZMapPlusHeaderDTO header)
        {
            MaxWidth = header.NumColumns;
            MaxHeight = header.NumRows;
            MinValueDepth = header.MinDepth;
            MaxValueDepth = header.MaxDepth;
            SurfaceBoundaries = new double[] { header.MinX, header.MinY, header.MaxX, header.MaxY };
        }
    }
}
