/*
 * Helpers shared by well logs: the standard null marker, a merge of a log's null values with it,
 * and a depth-curve lookup. It also holds two searches that map a depth to the nearest sample or
 * interval. Both searches make stored depths negative before comparing.
 */
using System.Linq;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Models.WellLogs
{
    public static class LogExtensions
    {
        /// <summary>
        /// The LAS null value; AbstractLog.CheckForNullValue also writes it for null samples.
        /// </summary>
        public const double StandardNullValue = -999.25;

        /// <summary>
        /// Only exactly -999.25 counts; unlike AbstractLog.IsNull, NaN and a log's own markers do
        /// not.
        /// </summary>
        public static bool IsNull(double value)
        {
            return value.Equals(StandardNullValue);
        }

        public static double[] GetNullValues(double[] logNulls)
        {
            // Union already drops duplicates and keeps first-seen order: {-9999} becomes {-9999,
            // -999.25}, and {-999.25} stays as is.
            var nullValues = logNulls.Union(new []{StandardNullValue}).Distinct();
            return nullValues.ToArray();
        }

        /// <summary>
        /// The depth curve of a log: the first of DEPT, DEPTH or MD (any case), else the first
        /// curve, else "".
        /// </summary>
        public static string FindDepthKey(System.Collections.Generic.IDictionary<string, double[]> values)
        {
            var keys = values.Keys.ToArray();
            return keys.FirstOrDefault(k => new[] { "DEPT", "DEPTH", "MD" }.Contains(k.Trim().ToUpperInvariant()))
                ?? keys.FirstOrDefault() ?? string.Empty;
        }
        
        
        /// <summary>
        /// Expects depthValues non-empty and increasing downward, and utmDepth negative. It walks
        /// down to the first sample below utmDepth and returns the closer of it and the one above,
        /// the lower one on a tie. For example, depths {100, 110, 120} and -112 stop at -120; -110
        /// is 2 away versus 8, giving (-110, 1). If no sample lies below, the last index is
        /// returned.
        /// </summary>
        public static IndexValue GetIndexAtDepth(double utmDepth, double[] depthValues)
        {
            double? temp = null;
            var length = depthValues.Length;
            for (var index = 0; index < length; index++)
            {
                //from  overblock dev file, all depths are positive (non - negative) numbers
                var depth = -System.Math.Abs(depthValues[index]);
                if (depth < utmDepth)
                {
                    if (!temp.HasValue)
                        return new IndexValue(depth, index);
                    var diffTemp = System.Math.Abs(utmDepth - temp.Value);
                    var diffCurrent = System.Math.Abs(utmDepth - depth);
                    if (diffTemp < diffCurrent)
                        return new IndexValue(temp.Value, index - 1);
                    return new IndexValue(depth, index);
                }

                temp = depth;
            }

            var last = length - 1;
            return new IndexValue(-depthValues[last], last);
        }

        /// <summary>
        /// Returns the first range containing the negated depth, with that negated range's Center.
        /// Otherwise it returns the range with the nearest endpoint, the earlier one on a tie, with
        /// the Center of its stored entry. For example, ranges {(0,10), (20,30)} and 14 give index
        /// 0, since endpoint -10 is 4 away. depthRanges must be non-empty.
        /// </summary>
        public static IndexValue GetIndexAtDepth(float utmDepth, FloatRange[] depthRanges)
        {
            utmDepth = -Mathf.Abs(utmDepth);

            var closestIndex = 0;
            var shortestDist = float.PositiveInfinity;

            void TestDistance(float depth, int index)
            {
                var distance = Mathf.Abs(depth - utmDepth);
                if (!(distance < shortestDist))
                    return;
                closestIndex = index;
                shortestDist = distance;
            }

            for (var i = 0; i < depthRanges.Length; i++)
            {
                var index = i;
                var range = new FloatRange(-Mathf.Abs(depthRanges[i].From), -Mathf.Abs(depthRanges[i].To));
                var isMatch = range.Includes(utmDepth);
                if (isMatch)
                {
                    return new IndexValue(range.Center(), index);
                }
                TestDistance(range.From, index);
                TestDistance(range.To, index);
            }
            return new IndexValue(depthRanges[closestIndex].Center(), closestIndex);
        }

    }

    /// <summary>
    /// Value is the matched depth and Index its position in the searched array.
    /// </summary>
    public struct IndexValue
    {
        public double Value;
        public int Index;

        public IndexValue(double value, int index)
        {
            Value = value;
            Index = index;
        }
    }
}
