/*
 * Production series keyed by integer time values, with low, base and high cases for oil and gas
 * and base-only series for condensate, NGL and the summary. AddValues comes in a base-only form
 * and a three-case form, and each Set method takes whole series.
 */
using System.Collections.Generic;

namespace Dorvorio.Shared.Models.ProductionProfiles
{
    public interface IProductionValues
    {
        List<int> TimeValues { get; }
        List<double> OilValuesLow { get; }
        List<double> OilValuesBase { get; }
        List<double> OilValuesHigh { get; }
        List<double> GasValuesLow { get; }
        List<double> GasValuesBase { get; }
        List<double> GasValuesHigh { get; }
        List<double> CondensateValuesBase { get; }
        List<double> NglValuesBase { get; }
        List<double> SummaryValuesBase { get;  }

        void AddValues( int timeValue, double oilValueBase, double gasValueBase, double condValue, double nglValue, double summaryValue );
        void AddValues( int timeValue, double oilValueLow, double oilValueBase, double oilValueHigh, double gasValueLow, double gasValueBase, double gasValueHigh, double condValue, double nglValue, double summaryValue );
        /// <summary>
        /// TimeValues has its own setter here, unlike in the cash flow and emission interfaces.
        /// </summary>
        void SetTimeValues( List<int> values );
        void SetOilValuesBase( List<double> values );

        void SetOilValues( List<double> valuesLow, List<double> valuesBase, List<double> valuesHigh );
        void SetGasValuesBase( List<double> values );
        void SetGasValues( List<double> valuesLow, List<double> valuesBase, List<double> valuesHigh );
        void SetCondensateValues( List<double> values );
        void SetNglValues( List<double> values );
        void SetSummaryValues( List<double> values );
    }
}
