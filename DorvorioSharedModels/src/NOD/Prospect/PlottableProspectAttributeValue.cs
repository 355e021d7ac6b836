/*
 * Pairs a named value with its unit for plotting and records the value's runtime type name at
 * construction. GetUnitSymbol turns the unit enum into a display label.
 */
using Dorvorio.Shared.Models.Generic.Plotting;

namespace Dorvorio.Shared.Models.NOD.Prospect
{
    public class PlottableProspectAttributeValue : IPlottableAttributeValue
    {
        public string AttributeName { get; }

        public string AttributeValueType { get; }

        public object AttributeValue { get; }
        public ProspectUnitType AttributeUnit { get; }


        public PlottableProspectAttributeValue(string attributeName, object attributeValue, ProspectUnitType attributeUnit)
        {
            AttributeName = attributeName;
            AttributeValue = attributeValue;
            // Calls GetType on the value, so a null attributeValue throws here. For example, a
            // boxed 3.5 gives "System.Double".
            AttributeValueType = attributeValue.GetType().FullName;
            AttributeUnit = attributeUnit;
        }

        public string GetUnitSymbol()
        {
            // The switch expression has no discard arm, so any unit not listed below throws a
            // SwitchExpressionException at runtime.
            var symbol = AttributeUnit switch
            {
                ProspectUnitType.Meter => "m",
                ProspectUnitType.Fraction => "fraction",
                ProspectUnitType.Millidarcy => "mD",
                ProspectUnitType.MillSm3 => "Mill Sm3",
                ProspectUnitType.BillSm3 => "Bill Sm3",
                ProspectUnitType.Bar => "Bar",
                ProspectUnitType.DegreeCelsius => "degrees C",
                ProspectUnitType.Km2 => "Km2",
                ProspectUnitType.BillM3 => "Bill m3",
                ProspectUnitType.Rm3Sm3 => "Rm3/Sm3",
                ProspectUnitType.Sm3Rm3 => "Sm3/Rm3",
                ProspectUnitType.Sm3Sm3 => "Sm3/Sm3",
                ProspectUnitType.Boe => "mmboe"
            };

            return symbol;
        }
    }
}
