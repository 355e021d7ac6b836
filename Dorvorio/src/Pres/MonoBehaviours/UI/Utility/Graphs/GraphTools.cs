/*
 * Numeric helpers for graph axes. One builds evenly spaced tick values, rounded to 1, 2 or 5 times
 * a power of ten, that cover a range. The others map a value to a normalised position along a
 * scale, either linearly or logarithmically.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Graphs;
using Dorvorio.Pres.Utils;
using UnityEngine;
using static UnityEngine.Mathf;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Graphs
{
    public static class GraphTools
    {
        public const float AlmostZero = 0.00001f;
        /// <summary>
        /// A shared scratch list that every call clears first and copies out with ToArray, so the
        /// returned arrays don't change when later calls reuse the list.
        /// </summary>
        private static readonly List<float> _valueCache = new();

        public static float[] GetRoundedTicks(FloatRange valueRange, int maxTicks)
        {
            float Rounded(float delta, bool round)
            {
                float result;
                float order = Floor(Log10(delta));
                float reduced = delta / Pow(10, order);
                if (round)
                {
                    if (reduced < 1.5)
                        result = 1;
                    else if (reduced < 3)
                        result = 2;
                    else if (reduced < 7)
                        result = 5;
                    else
                        result = 10;
                }
                else
                {
                    if (reduced <= 1)
                        result = 1;
                    else if (reduced <= 2)
                        result = 2;
                    else if (reduced <= 5)
                        result = 5;
                    else
                        result = 10;
                }
                    
                return result * Pow(10, order);
            }
            // The range is first rounded up to a nice size, then split into maxTicks-1 steps, and
            // that step is rounded to the nearest nice value: 0..97 with 5 ticks gives 97→100,
            // 100/4=25 and 25→20.
            float delta = Rounded(Rounded(valueRange.To - valueRange.From, false) / (maxTicks-1), true);
            float min = Floor(valueRange.From / delta) * delta;
            float max = Ceil(valueRange.To / delta) * delta;
            _valueCache.Clear();
            _valueCache.Add(min);
            float r = min;
            // The Count check forces at least two values. Ticks run from min up to the first value
            // at or past max, so 0..97 yields 0, 20, 40, 60, 80, 100: six values, more than
            // maxTicks.
            while (_valueCache.Count < 2 || r < max)
            {
                r += delta;
                _valueCache.Add(r);
            }

            return _valueCache.ToArray();
        }

        
        public static float TransformValueByScaleType(float value, float scale, GraphScaleType scaleType)
        {
            return TransformValueByScaleType(value, new FloatRange(AlmostZero, scale), scaleType);
        }
        
        public static float TransformValueByScaleType(float value, FloatRange scale, GraphScaleType scaleType)
        {
            // Zero returns early for both scale types, which keeps Log10(0) out of the logarithmic
            // branch.
            if (value == 0)
                return 0;

            switch (scaleType)
            {
                case GraphScaleType.Linear:
                    return FloatRange.RemapValue(scale, FloatRange.One, value);

                // Clamping From to AlmostZero keeps Log10 finite for ranges that start at zero.
                // For scale 1..100, value 10 maps to (1-0)/(2-0)=0.5.
                case GraphScaleType.Logarithmic:
                    var from = Max(AlmostZero, scale.From);
                    var to = scale.To;
                    var mapped = (Log10(value) - Log10(from)) / (Log10(to) - Log10(from));
                    if (!mapped.IsValidValue())
                    {
                        Debug.LogError("Can't transform by logarithmic scale: " +
                                       value + $". Scale: {scale}, fixed scale: {from} - {to}");
                        return 0;
                    }

                    return mapped;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
