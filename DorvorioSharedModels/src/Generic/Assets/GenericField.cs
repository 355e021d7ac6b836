/*
 * Describes a field as a multipolygon shape plus name, status, operator, discovery wellbore,
 * completion date and country.
 */
using System;
using GeoJSON.Net.Geometry;
using Dorvorio.Shared.Models.GeoJson.Models;
using Dorvorio.Shared.Models.Generic.Countries;

namespace Dorvorio.Shared.Models.Generic.Assets;

public class GenericField : MultiPolygonObject, IField
{
    /// <summary>
    /// The polygon goes to the base class first, and the remaining arguments are stored as given,
    /// without validation. Operator, DiscoveryWellbore, CompletionDate and CountryCode have no
    /// setters, so only this constructor sets them.
    /// </summary>
    public GenericField(
    string name,
    int objectId,
    string status,
    string operatorCompany,
    string discoveryWellbore,
    DateTime completionDate,
    Country countryCode,
    MultiPolygon poly)
    : base(poly)
    {
        ObjectId = objectId;
        Name = name;
        Status = status;
        Operator = operatorCompany;
        DiscoveryWellbore = discoveryWellbore;
        CompletionDate = completionDate;
        CountryCode = countryCode;
    }

    public int ObjectId { get; set; }
    public string Name { get; set; }
    public string Status { get; set; }
    public string Operator { get; } //Operator_company    
    public string DiscoveryWellbore { get; } //I.e. "Discovery_wellbore_name": "15/9-12",
    public DateTime CompletionDate { get; }
    public Country CountryCode { get; }
}
