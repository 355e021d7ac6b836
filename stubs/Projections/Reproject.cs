// Stand-in for DotSpatial.Projections: reprojects x/y pairs in place through ProjNET, with the
// datum shift when the two systems' datums differ.
using System.Collections.Concurrent;
using ProjNet.CoordinateSystems.Transformations;

namespace DotSpatial.Projections
{
    public static class Reproject
    {
        private static readonly ConcurrentDictionary<(int, int), MathTransform> Transforms =
            new ConcurrentDictionary<(int, int), MathTransform>();

        /// <summary>
        /// xy holds x0, y0, x1, y1, … (longitude before latitude, easting before northing).
        /// Heights in z are kept as they are.
        /// </summary>
        public static void ReprojectPoints(double[] xy, double[] z, ProjectionInfo source, ProjectionInfo dest,
            int startIndex, int numPoints)
        {
            var transform = Transforms.GetOrAdd((source.EpsgCode, dest.EpsgCode), _ =>
                new CoordinateTransformationFactory()
                    .CreateFromCoordinateSystems(source.CoordinateSystem, dest.CoordinateSystem).MathTransform);
            for (var i = startIndex; i < startIndex + numPoints; i++)
            {
                double x = xy[i * 2], y = xy[i * 2 + 1];
                transform.Transform(ref x, ref y);
                xy[i * 2] = x;
                xy[i * 2 + 1] = y;
            }
        }
    }
}
