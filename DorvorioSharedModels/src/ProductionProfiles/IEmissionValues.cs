/*
 * Emission series keyed by integer time values. AddValues takes one time value with a CO2 total
 * and a NOx total, and the two Set methods each take a whole series.
 */
using System.Collections.Generic;

namespace Dorvorio.Shared.Models.ProductionProfiles
{
    public interface IEmissionValues
    {
        List<int> TimeValues { get; }
        List<double> Co2DischargeTotal { get; }

        List<double> NoxDischargeTotal { get; }

        void AddValues( int timeValue, double co2Value, double noxValue );
        void SetCo2Values( List<double> values );
        void SetNoxValues( List<double> values );
    }
}
