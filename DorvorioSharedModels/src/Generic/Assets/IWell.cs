/*
 * Contract for a well record with a point location, plus the wellbore status and wellbore type
 * categories.
 */
using System;
using Dorvorio.Shared.Models.GeoJson.Models;
using Dorvorio.Shared.Models.Generic.Countries;

namespace Dorvorio.Shared.Models.Generic.Assets;

public interface IWell : IPointObject
{
    /// <summary>
    /// Read-only on this interface, though GenericWell adds a setter.
    /// </summary>
    int ObjectId { get; }
    string WellName { get; set; }
    string BoreholeName { get; set; }
    string Licence { get; set; }
    string Field { get; set; }
    WellboreType WellType { get; set; }
    string Content { get; set; }
    string Purpose { get; set; }
    string Status { get; set; }
    string DrillingOperator { get; set; }
    double TD { get; set; }
    DateTime SpudDate { get; set; }
    DateTime CompletionDate { get; set; }

    Country CountryCode { get; set; }

    int PlotSymbol { get; set; }
    /// <summary>
    /// Both coordinates can be set through the interface; GenericWell's setters ignore out-of-range
    /// values.
    /// </summary>
    double Latitude { get; set; }
    double Longitude { get; set; }
}

/// <summary>
/// https://factpages.npd.no/en/wellbore/Status/all
/// </summary>
public enum WellboreStatus
{
    Closed = 0,
    Drilling = 1,
    Junked = 2,
    OnlineOperational = 3,
    PAndA = 4,
    Plugged = 5,
    Predrilled = 6,
    Suspended = 7,
    WillNeverBeDrilled = 8,
    /// <summary>
    /// NotSet is last at 9, so the default value 0 is Closed, not NotSet.
    /// </summary>
    NotSet = 9
}

/// <summary>
/// https://factpages.npd.no/en/wellbore/Type/all
/// </summary>
public enum WellboreType
{
    Exploration = 0,
    Development = 1,
    Other = 2,
    /// <summary>
    /// The default value 0 is Exploration, not Unclassified.
    /// </summary>
    Unclassified = 3
}
