using System;
using GeoJSON.Net.Geometry;
using Dorvorio.Shared.Models.GeoJson.Models;
using Dorvorio.Shared.Models.Generic.Countries;

namespace Dorvorio.Shared.Models.Generic.Assets;

/// <summary>
/// Field model whose shape is a multipolygon; identity and descriptive properties are fixed at
/// construction except Name, ObjectId and Status.
/// </summary>
public class GenericField(
    string name,
    int objectId,
    string status,
    string operatorCompany,
    string discoveryWellbore,
    DateTime completionDate,
    Country countryCode,
    MultiPolygon poly)
    : MultiPolygonObject(poly), IField
{
    public int ObjectId { get; set; } = objectId;
    public string Name { get; set; } = name;
    public string Status { get; set; } = status;
    /// <summary>
    /// Operator, discovery wellbore, completion date and country are get-only, so they can only be
    /// set through the constructor.
    /// </summary>
    public string Operator { get; } = operatorCompany; //Operator_company    
    public string DiscoveryWellbore { get; } = discoveryWellbore; //I.e. "Discovery_wellbore_name": "15/9-12",
    public DateTime CompletionDate { get; } = completionDate;
    public Country CountryCode { get; } = countryCode;
}
