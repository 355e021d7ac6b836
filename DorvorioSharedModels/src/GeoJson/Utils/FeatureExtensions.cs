/*
 * Builds and reads the property dictionary of GeoJSON features. One helper creates the standard
 * keys, and extension methods read them back, returning defaults when a key is absent. ContentId
 * is written as text, so GetContentId can parse it back into a Guid.
 */
using GeoJSON.Net;
using GeoJSON.Net.Feature;
using Newtonsoft.Json;
using System;
using GeoJSON.Net.Geometry;
using System.Collections.Generic;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Shared.Models.GeoJson.Utils
{
    public static class FeatureExtensions
    {
        /// <summary>
        /// The properties every drawn feature starts with: ContentType, ContentId, Name, DataType
        /// (as its name) and UtmPosition. Callers add their own keys after these.
        /// </summary>
        public static Dictionary<string, object> CreateBaseProperties(string contentType, Guid contentId, string name,
            DataType dataType, UtmCoordinate utmPosition)
        {
            return new Dictionary<string, object>
            {
                { "ContentType", contentType },
                { "ContentId", contentId.ToString() },
                { "Name", name },
                { "DataType", dataType.ToString() },
                { "UtmPosition", utmPosition }
            };
        }

        /// <summary>
        /// Looks for "Name" first and then "properties.Name"; if neither key exists, the result is
        /// an empty string.
        /// </summary>
        public static string GetName(this Feature feature)
        {
            var name = "";
            if (feature.Properties.TryGetValue("Name", out var fName))
            {
                name = fName.ToString();
            }
            else if (feature.Properties.TryGetValue("properties.Name", out var wName))
            {
                name = wName.ToString();
            }

            return name;
        }

        /// <summary>
        /// A missing key gives Guid.Empty, but a value that is present and is not Guid text makes
        /// Guid.Parse throw.
        /// </summary>
        public static Guid GetContentId(this Feature feature)
        {
            if (feature.Properties.TryGetValue("ContentId", out var value))
            {
                return Guid.Parse(value.ToString());
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Returns an empty string when the key is absent.
        /// </summary>
        public static string GetContentType(this Feature feature)
        {
            if (feature.Properties.ContainsKey("ContentType"))
            {
                return feature.Properties["ContentType"].ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the default, "Not Set" unless the caller passes another, only when the key is
        /// absent; when the key is present, it returns the text of its value.
        /// </summary>
        public static string GetPropertyIfExists(this Feature feature, string propertyName,
            string defaultValue = "Not Set")
        {
            if (feature.Properties.ContainsKey(propertyName))
            {
                return feature.Properties[propertyName].ToString();
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Unlike the other readers, a key whose value is null gives an empty string instead of
        /// calling ToString on null.
        /// </summary>
        public static string TryGetPropertyWithName(this Feature feature, string propertyName)
        {
            var value = "";
            if (feature.Properties.ContainsKey(propertyName))
            {
                if (feature.Properties.TryGetValue(propertyName, out object propertyValue) && propertyValue != null)
                {
                    value = feature.Properties[propertyName].ToString();
                }
            }

            return value;
        }
    }
}
