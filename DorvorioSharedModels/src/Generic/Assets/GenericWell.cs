/*
 * Describes a well as a point location plus identity, licence, field, type, status, operator,
 * total depth, dates, country and plot symbol. Both constructors first pass the position to the
 * base class. They then copy every value and set Latitude and Longitude through range-checked
 * setters, which keep the earlier value when given one out of range.
 */
using System;
using GeoJSON.Net.Geometry;
using Dorvorio.Shared.Models.GeoJson.Models;
using Dorvorio.Shared.Models.Generic.Countries;

namespace Dorvorio.Shared.Models.Generic.Assets;

public class GenericWell : PointObject, IWell
{
    /// <summary>
    /// Backing fields for the checked coordinates. They start at 0.0, so a value rejected during
    /// construction leaves that coordinate at 0.0.
    /// </summary>
    private double _latitude;
    private double _longitude;

    public GenericWell(int objectId, string wellName,
        string boreholeName, string licence, string field,
        WellboreType wellType, string content, string purpose,
        string status, string drillingOperator, double td,
        DateTime spudDate, DateTime completionDate, Country countryCode,
        int plotSymbol, double lat, double lon) : base(lat, lon)
    {
        ObjectId = objectId;
        WellName = wellName;
        BoreholeName = boreholeName;
        Licence = licence;
        Field = field;
        WellType = wellType;
        Content = content;
        Purpose = purpose;
        Status = status;
        DrillingOperator = drillingOperator;
        TD = td;
        SpudDate = spudDate;
        CompletionDate = completionDate;
        CountryCode = countryCode;
        PlotSymbol = plotSymbol;
        Latitude = lat;
        Longitude = lon;
    }

    /// <summary>
    /// Takes the position from a GeoJSON Point and reads latitude and longitude from its
    /// coordinates into the checked properties.
    /// </summary>
    public GenericWell(int objectId, string wellName,
        string boreholeName, string licence, string field,
        WellboreType wellType, string content, string purpose,
        string status, string drillingOperator, double td,
        DateTime spudDate, DateTime completionDate, Country countryCode,
        int plotSymbol, Point point) : base(point)
    {
        ObjectId = objectId;
        WellName = wellName;
        BoreholeName = boreholeName;
        Licence = licence;
        Field = field;
        WellType = wellType;
        Content = content;
        Purpose = purpose;
        Status = status;
        DrillingOperator = drillingOperator;
        TD = td;
        SpudDate = spudDate;
        CompletionDate = completionDate;
        CountryCode = countryCode;
        PlotSymbol = plotSymbol;
        Latitude = point.Coordinates.Latitude;
        Longitude = point.Coordinates.Longitude;
    }

    public int ObjectId { get; set; }
    public string WellName { get; set; }
    public string BoreholeName { get; set; }
    public string Licence { get; set; }
    public string Field { get; set; }
    public WellboreType WellType { get; set; }
    public string Content { get; set; }
    public string Purpose { get; set; }
    public string Status { get; set; }
    public string DrillingOperator { get; set; }
    public double TD { get; set; }
    public DateTime SpudDate { get; set; }
    public DateTime CompletionDate { get; set; }

    public Country CountryCode { get; set; }
    public int PlotSymbol { get; set; }

    public double Latitude
    {
        get => _latitude;
        // Accepts -90 to 90 inclusive. Anything else, such as 95.0 or NaN, is dropped without
        // notice and the old value stays.
        set => _latitude = value is >= -90.0 and <= 90.0 ? value : _latitude;
    }

    public double Longitude
    {
        get => _longitude;
        // Accepts -180 to 360 inclusive, so -10.5 and 349.5 both pass, while -181.0 is dropped and
        // the old value stays.
        set => _longitude = value is >= -180.0 and <= 360.0 ? value : _longitude;
    }
}
