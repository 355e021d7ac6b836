/*
 * Lighting or camera variants of cuttings images; WhiteLight is the default.
 */
namespace Dorvorio.Pres.MapObjects.WellboreData
{
    public enum CuttingsImageType
    {
        WhiteLight,
        UvLight,
        SpeccamCca,
        SpeccamFcc
    }
}
