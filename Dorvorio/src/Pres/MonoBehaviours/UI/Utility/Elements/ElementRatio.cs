/*
 * Describes one plottable ratio entry: either a single plot item used as is, or two elements
 * combined by a formula, with symbol, colour and category fixed in the constructor. Caluculate
 * applies the entry's formula to a pair of sample values.
 */
using System;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.PeriodicTableUtils;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Elements
{
    public class ElementRatio : IElement
    { 
        public string Symbol { get; }
        public string Name => Symbol;
        public Color Color { get; }
        public PlotItemType ItemType { get; } = PlotItemType.RatioElement;
        
        public readonly IPlotItem Element1;
        public readonly IPlotItem Element2;
        public readonly RatioCategory Category;
        public readonly RatioFormula Formula;

        public ElementRatio(IPlotItem item, RatioCategory category)
        {
            Element1 = item;
            Category = category;
            Formula = RatioFormula.None;
            Symbol = item.Symbol;
            Color = item.Color;
        }
        
        /// <summary>
        /// Symbol joins both symbols around the formula's symbol, and Color is the midpoint of the
        /// two colours, so red (1,0,0) with blue (0,0,1) gives (0.5,0,0.5).
        /// </summary>
        public ElementRatio(IElement el1, IElement el2, RatioCategory category, RatioFormula formula)
        {
            Element1 = el1;
            Element2 = el2;
            Category = category;
            Formula = formula;
            Symbol = Element1.Symbol + PlotUtility.GetSymbol(formula) + Element2.Symbol;
            Color  = Color.Lerp(el1.Color, el2.Color, 0.5f);
        }

        public double Caluculate(double val1, double val2)
        {
            return Caluculate(val1, val2, Formula);
        }
        /// <summary>
        /// Ratio divides and Difference subtracts, so 4 and 2 give 2 either way; under Ratio a zero
        /// val2 yields an infinity or NaN rather than an exception. Formula None, set by the
        /// single-item constructor, falls to the default branch and throws, so single-item entries
        /// must not be calculated.
        /// </summary>
        public static double Caluculate(double val1, double val2, RatioFormula fomula)
        {
            switch (fomula)
            {
                case RatioFormula.Ratio:      return val1 / val2;
                case RatioFormula.Difference: return val1 - val2;
                default:
                    throw new ArgumentOutOfRangeException(nameof(fomula), fomula, null);
            }
        }
    }
}
