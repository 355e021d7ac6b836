/*
 * Contract for a field record: name, id, status, operator, discovery wellbore, completion date and
 * country.
 */
using System;
using Dorvorio.Shared.Models.GeoJson.Models;
using Dorvorio.Shared.Models.Generic.Countries;

namespace Dorvorio.Shared.Models.Generic.Assets;

public interface IField
{
    string Name { get; set; } //Completion_name
    /// <summary>
    /// Name, ObjectId and Status can be changed through the interface; the other members are
    /// read-only.
    /// </summary>
    int ObjectId { get; set; }
    string Status { get; set; }
    string Operator { get; } //Operator_company    
    string DiscoveryWellbore { get; } //I.e. "Discovery_wellbore_name": "15/9-12",
    DateTime CompletionDate { get; }
    Country CountryCode { get; }
}
