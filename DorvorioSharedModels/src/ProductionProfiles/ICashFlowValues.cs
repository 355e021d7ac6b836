/*
 * Cash flow series keyed by integer time values. AddValues takes one time value together with one
 * opex, capex, tax payable, post-tax cash flow, revenue and summary value, and each Set method
 * takes a whole series for one quantity. Unlike IProductionValues, this interface declares no
 * setter for TimeValues.
 */
using System.Collections.Generic;

namespace Dorvorio.Shared.Models.ProductionProfiles
{
    public interface ICashFlowValues
    {
        List<int> TimeValues { get; }
        List<double> OpexValuesBase { get; }
        List<double> CapexValuesBase { get; }
        List<double> TaxPayableValuesBase { get; }
        List<double> PostTaxCashFlowValuesBase { get; }
        List<double> RevenueValuesBase { get; }
        List<double> SummaryValuesBase { get;  }

        void AddValues( int timeValue, double opexValue, double capexValue, double taxPayableValue, double postTaxCashFlowValue, double revenueValue, double summaryValue );
        void SetOpexValues(List<double> values );
        void SetCapexValues( List<double> values );
        void SetTaxPayableValues( List<double> values );
        void SetPostTaxCashFlowValues( List<double> values );
        void SetRevenueValues( List<double> values );
        void SetSummaryValues( List<double> values );

    }
}
