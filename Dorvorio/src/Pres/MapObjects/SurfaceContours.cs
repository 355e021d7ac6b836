using System.Collections.Generic;

namespace Dorvorio.Pres.MapObjects
{
    /// <summary>
    /// The contour lines of a surface, each at one depth value.
    /// </summary>
    public class SurfaceContours
    {
        public List<Contour> Contours { get; } = new List<Contour>();
    }
}
