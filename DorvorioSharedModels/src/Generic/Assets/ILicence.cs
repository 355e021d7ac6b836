/*
 * Contract for a licence record, plus the licence categories it can carry.
 */
using Dorvorio.Shared.Models.GeoJson.Models;
using Dorvorio.Shared.Models.Generic.Countries;

namespace Dorvorio.Shared.Models.Generic.Assets;

public interface ILicence
{
    string Name { get; set; }
    int ObjectId { get; set; }
    string Operator { get; set; }
    Country CountryCode { get; }

    LicenceType LicenceType { get; set; }
}

/// <summary>
/// Each member has an explicit number, so its numeric value stays the same even if members are
/// reordered.
/// </summary>
public enum LicenceType
{
    Production = 0,
    CO2 = 1,
    BusinessArrangementArea = 2,
    Application = 3,
    Offered = 4,
    Geothermal = 5,
    GasStorage = 6,
    WaveEnergy = 7,
    Other = 8
}
