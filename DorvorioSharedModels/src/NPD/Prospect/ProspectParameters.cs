/*
 * Groups seventeen named prospect parameters, each held as a low, base and high triple. Inside
 * this class, Phase refers to the nested three-value type, not the four-value Phase declared in
 * the namespace. The constructor gives every property its own zeroed instance, so none of them
 * starts as null.
 */
namespace Dorvorio.Shared.Models.NPD.Prospect
{
    public class ProspectParameters
    {
        public Phase DepthToTopOfProspect { get; set; }
        public Phase AreaOfClosure { get; set; }
        public Phase ReservoirThickness { get; set; }
        public Phase HcColumnInProspect { get; set; }
        public Phase GrossRockVol { get; set; }
        public Phase NetGross { get; set; }
        public Phase Porosity { get; set; }
        public Phase Permeability { get; set; }
        public Phase WaterSaturation { get; set; }
        public Phase Bg { get; set; }
        public Phase Bo { get; set; }
        public Phase GorFreeGas { get; set; }
        public Phase GorOil { get; set; }
        public Phase RecovOilMain { get; set; }
        public Phase RecovGasAss { get; set; }
        public Phase RecovGasMain { get; set; }
        public Phase RecovLiquidAss { get; set; }

        public ProspectParameters()
        {
            DepthToTopOfProspect = new Phase();
            AreaOfClosure = new Phase();
            ReservoirThickness = new Phase();
            HcColumnInProspect = new Phase();
            GrossRockVol = new Phase();
            NetGross = new Phase();
            Porosity = new Phase();
            Permeability = new Phase();
            WaterSaturation = new Phase();
            Bg = new Phase();
            Bo = new Phase();
            GorFreeGas = new Phase();
            GorOil = new Phase();
            RecovOilMain = new Phase();
            RecovGasAss = new Phase();
            RecovGasMain = new Phase();
            RecovLiquidAss = new Phase();
        }

        /// <summary>
        /// This is the type the properties above resolve to; it is separate from Prospect.Phase and
        /// serializes as Low, Base and High.
        /// </summary>
        public class Phase
        {
            public double Low { get; set; }
            public double Base { get; set; }
            public double High { get; set; }
        }
    }
}
