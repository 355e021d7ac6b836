/*
 * Holds a profile's cash-flow series as parallel lists: the entry at index i of every value list
 * belongs to the time step at TimeValues[i]. AddValues appends to all seven lists at once, which
 * keeps them the same length. Each Set method instead swaps in the caller's own list object for
 * one series. It checks neither its length against TimeValues nor null, and later changes the
 * caller makes to that list show up here. Only base-case series exist for cash flow.
 */
using System.Collections.Generic;

namespace Dorvorio.Shared.Models.ProductionProfiles
{
    /// <summary>
    /// Cash-flow series of a profile, one entry per time step.
    /// </summary>
    public class CashFlowValues : ICashFlowValues
    {
        public List<int> TimeValues { get; private set; } = new List<int>();
        public List<double> OpexValuesBase { get; private set; } = new List<double>();
        public List<double> CapexValuesBase { get; private set; } = new List<double>();
        public List<double> TaxPayableValuesBase { get; private set; } = new List<double>();
        public List<double> PostTaxCashFlowValuesBase { get; private set; } = new List<double>();
        public List<double> RevenueValuesBase { get; private set; } = new List<double>();
        public List<double> SummaryValuesBase { get; private set; } = new List<double>();

        /// <summary>
        /// Appending in one call keeps the lists aligned: after calls for 2025, 2026 and 2027 each
        /// list holds three entries, and RevenueValuesBase[1] is the 2026 revenue.
        /// </summary>
        public void AddValues(int timeValue, double opexValue, double capexValue, double taxPayableValue, double postTaxCashFlowValue, double revenueValue, double summaryValue)
        {
            TimeValues.Add(timeValue);
            OpexValuesBase.Add(opexValue);
            CapexValuesBase.Add(capexValue);
            TaxPayableValuesBase.Add(taxPayableValue);
            PostTaxCashFlowValuesBase.Add(postTaxCashFlowValue);
            RevenueValuesBase.Add(revenueValue);
            SummaryValuesBase.Add(summaryValue);
        }

        public void SetOpexValues(List<double> values) => OpexValuesBase = values;
        public void SetCapexValues(List<double> values) => CapexValuesBase = values;
        public void SetTaxPayableValues(List<double> values) => TaxPayableValuesBase = values;
        public void SetPostTaxCashFlowValues(List<double> values) => PostTaxCashFlowValuesBase = values;
        public void SetRevenueValues(List<double> values) => RevenueValuesBase = values;
        public void SetSummaryValues(List<double> values) => SummaryValuesBase = values;
    }
}
