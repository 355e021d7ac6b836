/*
 * Represents a major element for plotting, identified by its symbol and coloured either directly
 * or as a blend of trace-element colours weighted by integer amounts. Equality and hashing depend
 * only on the symbol.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.PeriodicTableUtils;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Elements
{
    public class MajorElement : IEquatable<MajorElement>, IElement
    { 
        public string Symbol { get; }
        public string Name => Symbol;
        public Color Color { get; }
        public PlotItemType ItemType => PlotItemType.MajorElement;

        public MajorElement(string symbol, Dictionary<TraceElement, int> elements) 
            : this(symbol, GetColor(elements))
        {

        }

        public MajorElement(string symbol, Color color)
        {
            Symbol = symbol;
            Color = color;
        }
        
        /// <summary>
        /// Builds a weighted average of each colour channel: weights {red 3, blue 1} give sum 4 and
        /// colour (0.75, 0, 0.25) with alpha 1. The weights need not add up to 100; an empty
        /// dictionary or all-zero weights give sum 0 and NaN channels.
        /// </summary>
        private static Color GetColor(Dictionary<TraceElement, int> elements)
        {
            float sum = elements.Values.Sum();
            // Color: sum(traceElementColor * percentage)
            float r = 0f; float g = 0f; float b = 0f;

            foreach (var element in elements)
            {
                var frac = element.Value;
                r += element.Key.Color.r * frac;
                g += element.Key.Color.g * frac;
                b += element.Key.Color.b * frac;
            }
            return new Color(r/sum, g/sum, b/sum);
        }
        
        public bool Equals(MajorElement other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return Symbol == other.Symbol;
        }

        /// <summary>
        /// Requires the exact same runtime type, so a subclass instance never equals a MajorElement
        /// with the same symbol. Colour is ignored, which keeps this consistent with GetHashCode.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((MajorElement)obj);
        }

        public override int GetHashCode()
        {
            return Symbol == null ? 0 : Symbol.GetHashCode();
        }
    }
}
