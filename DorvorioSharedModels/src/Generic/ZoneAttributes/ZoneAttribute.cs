/*
 * Describes one zone by name, with its top and bottom values and the attribute values that can be
 * filtered on.
 */
using System.Collections.Generic;

namespace Dorvorio.Shared.Models.Generic.ZoneAttributes;

public class ZoneAttribute
{
	public string ZoneName { get; set; }
	public double Top { get; set; }
	public double Bottom { get; set; }

	public List<PlottableZoneAttributeValue> FilterableValues { get; set; }
	

	/// <summary>
	/// Stores the list reference as passed, with no copy or null check, and does not check that top
	/// and bottom are in order.
	/// </summary>
	public ZoneAttribute(string zoneName, double top, double bottom, List<PlottableZoneAttributeValue> filterableValues)
	{
		ZoneName = zoneName;
		Top = top;
		Bottom = bottom;
		FilterableValues = filterableValues;
		
	}
}
