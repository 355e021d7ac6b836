/*
 * Keeps CO2 and NOx discharge totals as lists parallel to TimeValues. AddValues appends to all
 * three so they stay aligned, while SetCo2Values and SetNoxValues swap in the caller's list as is,
 * leaving TimeValues untouched and checking no length.
 */
using System.Collections.Generic;

namespace Dorvorio.Shared.Models.ProductionProfiles
{
    /// <summary>
    /// Emission series of a profile, one entry per time step.
    /// </summary>
    public class EmissionValues : IEmissionValues
    {
        public List<int> TimeValues { get; private set; } = new List<int>();
        public List<double> Co2DischargeTotal { get; private set; } = new List<double>();
        public List<double> NoxDischargeTotal { get; private set; } = new List<double>();

        public void AddValues(int timeValue, double co2Value, double noxValue)
        {
            TimeValues.Add(timeValue);
            Co2DischargeTotal.Add(co2Value);
            NoxDischargeTotal.Add(noxValue);
        }

        public void SetCo2Values(List<double> values) => Co2DischargeTotal = values;
        public void SetNoxValues(List<double> values) => NoxDischargeTotal = values;
    }
}
