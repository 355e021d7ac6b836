/*
 * Maps a number to a color by blending linearly between the colors given for a minimum and a
 * maximum value. It lists those two end colors, labelled with their values.
 */
using System.Collections.Generic;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Pres.Attributes.Coloring
{
    public class InterpolatedColorPalette : IPalette<double>
    {
        private readonly double _minValue;
        private readonly double _maxValue;
        private readonly Color _minValueColor;
        private readonly Color _maxValueColor;
        private readonly double _interpolationStep;
        
        public InterpolatedColorPalette(double minValue, double maxValue, Color minValueColor, Color maxValueColor, double interpolationStep = 10)
        {
            _minValue = minValue;
            _maxValue = maxValue;
            _minValueColor = minValueColor;
            _maxValueColor = maxValueColor;
            _interpolationStep = interpolationStep;
        }
     
        
        public IEnumerable<INamedColor> NamedColors()
        {
            yield return new NamedColor(_minValue.ToString(), _minValueColor);

            for (var i = 0; i < _interpolationStep; i++)
            {
            }
                
            yield return new NamedColor(_maxValue.ToString(), _maxValueColor);
        }

        public Color ColorFor(double value)
        {
            var totalRange = _maxValue - _minValue;
            
            
            // Color.Lerp clamps the fraction to 0..1: with min 0 and max 100, 25 lands a quarter
            // of the way to the max color, and 150 gives the max color.
            var normalizedValue = (value - _minValue) / totalRange;
            return Color.Lerp(_minValueColor, _maxValueColor, (float)normalizedValue);
        }
    }
}
