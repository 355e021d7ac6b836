namespace Dorvorio.Pres.MapObjects.Utils
{
    /// <summary>
    /// A field's original recoverable volumes as stored in its "Reserves" property (oil, NGL and
    /// condensate in mill Sm3, gas in bill Sm3, oil equivalents in mill Sm3 o.e.).
    /// </summary>
    public class Reserves
    {
        public double OriginalRecoverableOil { get; set; }
        public double OriginalRecoverableGas { get; set; }
        public double OriginalRecoverableNgl { get; set; }
        public double OriginalRecoverableCondensate { get; set; }
        public double OriginalRecoverableOe { get; set; }
    }
}
