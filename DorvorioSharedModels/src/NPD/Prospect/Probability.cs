/*
 * Stores prospect probabilities: a total value, per-fluid case values, and four risk factors for
 * reservoir, trap, charge and retention. The full constructor checks every value against the range
 * 0 to 1. The parameterless constructor leaves all eight values at 0, for serializers and object
 * initializers.
 */
using System;

namespace Dorvorio.Shared.Models.NPD.Prospect
{
    public class Probability
    {
        public double TotalCase { get; set; }
        public double OilCase { get; set; }
        public double GasCase { get; set; }
        public double OilAndGasCase { get; set; }

        public double ReservoirP1 { get; set; }
        public double TrapP2 { get; set; }
        public double ChargeP3 { get; set; }
        public double RetentionP4 { get; set; }

        /// <summary>
        /// Newtonsoft.Json chooses this public parameterless constructor and then sets the
        /// properties, so deserialized values skip the range check.
        /// </summary>
        public Probability()
        {
            
        }

        /// <summary>
        /// Each argument is checked just before it is assigned, in parameter order, and the first
        /// out-of-range value throws, so no instance is produced. For example, gasCase 1.2 throws
        /// after TotalCase and OilCase have passed.
        /// </summary>
        public Probability(double totalCase, double oilCase, double gasCase, double oilAndGasCase, double reservoirP1, double trapP2, double chargeP3, double retentionP4)
        {
            if (InvalidNumber(totalCase))
            {
                ThrowException("TotalCase", totalCase);
            }

            TotalCase = totalCase;

            if (InvalidNumber(oilCase))
            {
                ThrowException("Oil Case", oilCase);
            }

            OilCase = oilCase;

            if (InvalidNumber(gasCase))
            {
                ThrowException("Gas Case", gasCase);
            }

            GasCase = gasCase;

            if (InvalidNumber(oilAndGasCase))
            {
                ThrowException("Oil and Gas Case", oilAndGasCase);
            }

            OilAndGasCase = oilAndGasCase;

            if (InvalidNumber(reservoirP1))
            {
                ThrowException("Reservoir P1", reservoirP1);
            }

            ReservoirP1 = reservoirP1;

            if (InvalidNumber(trapP2))
            {
                ThrowException("Trap P2", trapP2);
            }

            TrapP2 = trapP2;

            if (InvalidNumber(chargeP3))
            {
                ThrowException("Charge P3", chargeP3);
            }

            ChargeP3 = chargeP3;

            if (InvalidNumber(retentionP4))
            {
                ThrowException("Retention P4", retentionP4);
            }

            RetentionP4 = retentionP4;
        }

        private bool InvalidNumber(double numberToValidate)
        {
            // The bounds are inclusive: 0 and 1 pass, while -0.01 and 1.01 fail.
            return numberToValidate < 0 || numberToValidate > 1;
        }

        private void ThrowException(string name, double value)
        {
            throw new ArgumentException($"Input value {name} has an illegal value: {value}. Must be between 0 and 1.");
        }
    }
}
