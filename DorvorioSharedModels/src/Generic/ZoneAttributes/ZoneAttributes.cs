/*
 * Defines the units that zone values can carry, and a container that collects zone attributes for
 * one referenced content item, source and zone case.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Shared.Models.Generic.ZoneAttributes;

public enum ZoneUnitType
{
    Meter,
    Fraction,
    Millidarcy,
    Boolean,
    Description
}

public class ZoneAttributes : IZoneAttributes
{
    public string ReferenceContentType { get; }
    public Guid ReferenceContentId { get; }
    public string ReferenceDataType { get; }
    public string ReferenceContentName { get; }
    public string Source { get; }
    public string ZoneCase { get; set; }
    public List<ZoneAttribute> ZoneAttributeValues { get; }


    public ZoneAttributes(string referenceContentType, Guid referenceContentId, string referenceDataType, string referenceContentName, string source, string zoneCase)
    {
        ReferenceContentType = referenceContentType;
        ReferenceContentId = referenceContentId;
        ReferenceDataType = referenceDataType;
        ReferenceContentName = referenceContentName;
        Source = source;
        ZoneCase = zoneCase;

        // Created empty here so that AddZoneAttribute can append at once; the property has no
        // setter, so this is the only list it will ever hold.
        ZoneAttributeValues = new List<ZoneAttribute>();
    }

    /// <summary>
    /// Appends the attribute as given, so duplicates and nulls are kept and entries stay in call
    /// order.
    /// </summary>
    public void AddZoneAttribute(ZoneAttribute attribute)
    {
        ZoneAttributeValues.Add(attribute);
    }
}
