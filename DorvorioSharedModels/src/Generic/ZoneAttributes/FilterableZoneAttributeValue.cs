/*
 * Holds one named zone attribute value with its unit, and records the value's runtime type name
 * when it is built. GetUnitSymbol turns a unit into a short display label.
 */
using System;

namespace Dorvorio.Shared.Models.Generic.ZoneAttributes {
    public class FilterableZoneAttributeValue {

        #region Properties
        public string AttributeName { get; }
        public string AttributeValueType { get; }
        public object AttributeValue { get; }
        public ZoneUnitType AttributeUnit { get; }
        #endregion

        public FilterableZoneAttributeValue(string attributeName, object attributeValue, ZoneUnitType attributeUnit) {
            AttributeName = attributeName;
            AttributeValue = attributeValue;
            // A null attributeValue throws here, so a value is required; for example, an int gives
            // "System.Int32".
            AttributeValueType = attributeValue.GetType().FullName;
            AttributeUnit = attributeUnit;
        }

        /// <summary>
        /// Uses the unitType argument, not this instance's AttributeUnit.
        /// </summary>
        public string GetUnitSymbol(ZoneUnitType unitType) {
            switch(unitType) {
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
                // Any unit without a case above gives an empty string rather than an error.
                default:
                    return string.Empty;
            }
        }
    }

}
