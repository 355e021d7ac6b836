/*
 * Describes a licence area as a multipolygon shape plus name, id, operator, country and licence
 * type.
 */
using System.Collections.Generic;
using GeoJSON.Net.Geometry;
using Dorvorio.Shared.Models.GeoJson.Models;
using Dorvorio.Shared.Models.Generic.Countries;

namespace Dorvorio.Shared.Models.Generic.Assets;

public class GenericLicence : MultiPolygonObject, ILicence
{
    public GenericLicence(string name, int id, string operatorName, Country countryCode, LicenceType licenceType,
        MultiPolygon geometry) : base(geometry)
    {
        Name = name;
        ObjectId = id;
        Operator = operatorName;
        CountryCode = countryCode;
        LicenceType = licenceType;
    }

    /// <summary>
    /// Same as the first constructor, except that the outline reaches the base class as a list of
    /// coordinate arrays instead of a ready MultiPolygon.
    /// </summary>
    public GenericLicence(string name, int id, string operatorName, Country countryCode, LicenceType licenceType,
        IList<double[][]> points) : base(points)
    {
        Name = name;
        ObjectId = id;
        Operator = operatorName;
        CountryCode = countryCode;
        LicenceType = licenceType;
    }

    public string Name { get; set; }
    public int ObjectId { get; set; }
    public string Operator { get; set; }
    /// <summary>
    /// Has no setter, so the country is fixed once the object is constructed.
    /// </summary>
    public Country CountryCode { get; }

    public LicenceType LicenceType { get; set; }
}
