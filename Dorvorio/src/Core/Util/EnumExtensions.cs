/*
 * Converts enum values to and from text. It parses strings with a logged fallback, reads display
 * text from attributes on enum members through reflection, and maps each unit system to a fixed
 * word.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Sirenix.Utilities;
using UnityEngine;

namespace Dorvorio.Core.Util
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Any UnitSystem value other than the two handled ones, such as an undefined integer cast
        /// to the enum, throws ArgumentOutOfRangeException.
        /// </summary>
        public static string ToString(this UnitSystem unitSystem) =>
            unitSystem switch
            {
                UnitSystem.Metric => "meter",
                UnitSystem.Imperial => "feet",
                _ => throw new ArgumentOutOfRangeException(nameof(unitSystem), unitSystem, null)
            };

        public static TEnum ParseEnum<TEnum>(this string serialized, TEnum defaultValue) where TEnum : Enum
        {
            try
            {
                // Null, empty or whitespace input returns the default without logging. Other input
                // goes to Enum.Parse, which matches member names case-sensitively and also accepts
                // numeric text, even a number that no member defines.
                return serialized.IsNullOrWhitespace() ? defaultValue : (TEnum) Enum.Parse(typeof(TEnum), serialized);
            }
            catch (Exception exception)
            {
                // Unknown names and other parse failures are logged together with the input and
                // the fallback, and the default is returned instead of an exception.
                Debug.LogError($"ParseEnum failed: serialized: {serialized}, fallback: {defaultValue}\n\n{exception}");
                return defaultValue;
            }
        }

        public static string GetEnumMemberValue<T>(this T e) where T : IConvertible
        {
            if (e is Enum)
            {
                var type = e.GetType();
                var values = Enum.GetValues(type);

                // Finds the defined value that is numerically equal to e and reads the
                // EnumMemberAttribute on that member. The result is null when e is not an enum or
                // when no matching member carries the attribute.
                foreach (int val in values)
                {
                    if (val == e.ToInt32(System.Globalization.CultureInfo.InvariantCulture))
                    {
                        var memInfo = type.GetMember(type.GetEnumName(val));
                        var enumMemberAttribute =
                            memInfo[0].GetCustomAttributes(typeof(EnumMemberAttribute), false).FirstOrDefault() as
                                EnumMemberAttribute;
                        if (enumMemberAttribute != null) return enumMemberAttribute.Value;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// https://stackoverflow.com/questions/17839982/getting-the-description-of-an-enum-value
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var valueType = value.GetType();

            // Enum.GetName returns null for a value that has no named member, such as a
            // combination of flags. In that case, and when the Description attribute is absent,
            // the method returns null.
            var name = Enum.GetName(valueType, value);
            if (name != null)
            {
                var field = valueType.GetField(name);
                if (field != null)
                {
                    var attribute = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
                    if (attribute != null)
                    {
                        return attribute.Description;
                    }
                }
            }

            return null;
        }
    }
}
