/*
 * Adds a Feature lookup that returns a property's text, or an empty string when it is absent or
 * null.
 */
using GeoJSON.Net.Feature;
using UnityEngine;

namespace Dorvorio.IO.utils {
    public static class JsonParserExtensions {
        public static string TryGetPropertyWithName(this Feature feature, string propertyName) {
            var name = "";
            if (feature.Properties.TryGetValue(propertyName, out var property) && property != null) {
                name = property.ToString();
            }

            return name;
        }
    }
}
