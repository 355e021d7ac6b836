/*
 * Holds one graph type's per-year values and the span of years they cover, computed when the
 * values are set.
 */
using System.Linq;
using Dorvorio.Pres.Utils;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView
{
    public class GraphValues
    {
        public readonly string Type;

        public int[] YearValues { get; private set; }
        public float[] Values { get; private set; }

        public IntRange YearRange { get; private set; }

        public GraphValues(string type)
        {
            Type = type;
        }

        internal void SetValues(int[] yearValues, float[] values)
        {
            YearValues = yearValues;
            Values = values;
            // Linq Min and Max throw on an empty year array.
            YearRange = new IntRange(YearValues.Min(), YearValues.Max());
        }
    }
}
