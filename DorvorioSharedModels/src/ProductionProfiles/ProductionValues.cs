/*
 * Keeps production series as lists parallel to TimeValues. Oil and gas have low, base and high
 * cases; condensate, NGL and the summary have a base case only. The longer AddValues overload
 * reuses the shorter one for the base entries and then appends the low and high values, so one
 * call extends every list it touches by exactly one entry. The Set methods replace whole lists
 * with the caller's objects and check neither length nor null.
 */
using System.Collections.Generic;

namespace Dorvorio.Shared.Models.ProductionProfiles
{
    /// <summary>
    /// Production series of a profile, one entry per time step. Series given only as a base case
    /// leave the low and high lists empty.
    /// </summary>
    public class ProductionValues : IProductionValues
    {
        public List<int> TimeValues { get; private set; } = new List<int>();
        public List<double> OilValuesLow { get; private set; } = new List<double>();
        public List<double> OilValuesBase { get; private set; } = new List<double>();
        public List<double> OilValuesHigh { get; private set; } = new List<double>();
        public List<double> GasValuesLow { get; private set; } = new List<double>();
        public List<double> GasValuesBase { get; private set; } = new List<double>();
        public List<double> GasValuesHigh { get; private set; } = new List<double>();
        public List<double> CondensateValuesBase { get; private set; } = new List<double>();
        public List<double> NglValuesBase { get; private set; } = new List<double>();
        public List<double> SummaryValuesBase { get; private set; } = new List<double>();

        public void AddValues(int timeValue, double oilValueBase, double gasValueBase, double condValue, double nglValue, double summaryValue)
        {
            TimeValues.Add(timeValue);
            OilValuesBase.Add(oilValueBase);
            GasValuesBase.Add(gasValueBase);
            CondensateValuesBase.Add(condValue);
            NglValuesBase.Add(nglValue);
            SummaryValuesBase.Add(summaryValue);
        }

        /// <summary>
        /// Example: one call with 2030 and oil 80, 100 and 120 puts 2030 at TimeValues[0], 80 at
        /// OilValuesLow[0], 100 at OilValuesBase[0] and 120 at OilValuesHigh[0].
        /// </summary>
        public void AddValues(int timeValue, double oilValueLow, double oilValueBase, double oilValueHigh, double gasValueLow, double gasValueBase, double gasValueHigh, double condValue, double nglValue, double summaryValue)
        {
            AddValues(timeValue, oilValueBase, gasValueBase, condValue, nglValue, summaryValue);
            OilValuesLow.Add(oilValueLow);
            OilValuesHigh.Add(oilValueHigh);
            GasValuesLow.Add(gasValueLow);
            GasValuesHigh.Add(gasValueHigh);
        }

        /// <summary>
        /// This is the only method that replaces the time axis; ProductionProfile has no method
        /// that forwards to it.
        /// </summary>
        public void SetTimeValues(List<int> values) => TimeValues = values;
        public void SetOilValuesBase(List<double> values) => OilValuesBase = values;

        /// <summary>
        /// Replaces all three oil cases in one step. A null argument makes that property null, and
        /// a later AddValues call would then throw a NullReferenceException.
        /// </summary>
        public void SetOilValues(List<double> valuesLow, List<double> valuesBase, List<double> valuesHigh)
        {
            OilValuesLow = valuesLow;
            OilValuesBase = valuesBase;
            OilValuesHigh = valuesHigh;
        }

        public void SetGasValuesBase(List<double> values) => GasValuesBase = values;

        public void SetGasValues(List<double> valuesLow, List<double> valuesBase, List<double> valuesHigh)
        {
            GasValuesLow = valuesLow;
            GasValuesBase = valuesBase;
            GasValuesHigh = valuesHigh;
        }

        public void SetCondensateValues(List<double> values) => CondensateValuesBase = values;
        public void SetNglValues(List<double> values) => NglValuesBase = values;
        public void SetSummaryValues(List<double> values) => SummaryValuesBase = values;
    }
}
