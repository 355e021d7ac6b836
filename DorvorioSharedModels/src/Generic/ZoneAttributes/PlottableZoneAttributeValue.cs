/*
 * Holds one named zone attribute value with its unit, records the runtime type name of the value,
 * and maps the unit to a short symbol.
 */
using System;
using Dorvorio.Shared.Models.Generic.Plotting;

namespace Dorvorio.Shared.Models.Generic.ZoneAttributes
{
	public class PlottableZoneAttributeValue : IPlottableAttributeValue
	{
		public string AttributeName { get; }
		public string AttributeValueType { get; }
		public object AttributeValue { get; }

		

		public ZoneUnitType AttributeUnit { get; }

		public PlottableZoneAttributeValue(string attributeName, object attributeValue, ZoneUnitType attributeUnit)
		{
			AttributeName = attributeName;
			AttributeValue = attributeValue;
			// Calls GetType on the value, so a null value throws here; a double gives
			// "System.Double".
			AttributeValueType = attributeValue.GetType().FullName;
			
			AttributeUnit = attributeUnit;
		}

		public string GetUnitSymbol()
		{
			switch (AttributeUnit)
			{
				case ZoneUnitType.Meter:
					return "m";
				case ZoneUnitType.Fraction:
					return "fraction";
				case ZoneUnitType.Millidarcy:
					return "md";
				case ZoneUnitType.Boolean:
					return "bool";
				case ZoneUnitType.Description:
					return "text";
				// A value outside ZoneUnitType, such as an integer cast to it, gives an empty
				// symbol.
				default:
					return string.Empty;
			}
		}
	}
}
