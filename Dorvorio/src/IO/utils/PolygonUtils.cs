/*
 * Computes the extent midpoints of coordinate arrays and averages them across a list of shapes to
 * get a centre point.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dorvorio.IO.utils
{
    public class PolygonUtils
    {
        
        /// <summary>
        /// Scans once for the smallest and largest values. An empty array returns double.MaxValue
        /// as the minimum and double.MinValue as the maximum. NaN values fail both comparisons and
        /// are ignored.
        /// </summary>
        public static void GetMaxMin(double[] data,out double minimum,out double maximum)
        {
            double min = double.MaxValue;
            double max = double.MinValue;

            foreach (var coord in data)
            {
                if (coord<min)
                {
                    min = coord;
                }
                if (coord > max)
                {
                    max = coord;
                }
            }

            minimum = min;
            maximum = max;
        }

        /// <summary>
        /// Returns the centre of the value range, not the mean. For example, [2, 8, 5] gives (2 +
        /// 8) / 2 = 5.
        /// </summary>
        public static double GetMidpoint(double[] latOrLonCoord)
        {
            GetMaxMin(latOrLonCoord,out var min,out var max);

            double midPoint = (min + max) / 2;

            return midPoint;
        }

        /// <summary>
        /// Each list entry is expected as [xs, ys]. Each entry contributes its own range midpoint,
        /// and the results are averaged, so every shape counts equally whatever its size. For
        /// example, x ranges [0, 4] and [10, 20] give midpoints 2 and 15, so midX is 8.5. An empty
        /// list makes Average throw.
        /// </summary>
        public static void GetMidpointsXY(IList<double[][]> latLonCoordList, out double midX, out double midY)
        {
            var latLonCount = latLonCoordList.Count;

            var xList = new double[latLonCount];
            var yList = new double[latLonCount];

            for (int i = 0; i < latLonCoordList.Count; i++)
            {
                var xYs = latLonCoordList[i];
                var x = xYs[0];
                var y = xYs[1];

                xList[i] = GetMidpoint(x);
                yList[i] = GetMidpoint(y);
            }

            midX = xList.Average();
            midY = yList.Average();
        }
        
        public static double GetMidPointX(IList<double[][]> coordinates)
        {
            // Both axes are computed, and only the X result is returned.
            GetMidpointsXY(coordinates, out var midX,out var midY);
            return midX;
        }

        public static double GetMidPointY(IList<double[][]> coordinates)
        {
            GetMidpointsXY(coordinates, out var midX,out var midY);
            return midY;
        }
    }
}
