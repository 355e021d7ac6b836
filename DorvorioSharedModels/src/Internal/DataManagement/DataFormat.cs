/*
 * File formats for data, where DEV is an alias with the same underlying value as Dev, so the two
 * compare equal.
 */
namespace Dorvorio.Shared.Models.Internal.DataManagement
{
    public enum DataFormat
    {
        Csv,
        Json,
        Shapefile,
        Xyz,
        Binary,
        Dev,
        DEV = Dev,
        WellpathPetrelDev,
        GeoLogFile
    }
}
