/*
 * Converts a Scenario to a JSON-ready DTO and back. The constructor copies the fields and turns
 * the settings into a JToken; Deserialize rebuilds a Scenario from them. Both directions use the
 * same serializer, so map object identifiers inside the settings are written and read by the same
 * converter and round-trip.
 */
using System;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.Portfolio.Settings;
using Dorvorio.Shared.Models.Generic.AuditInfo;
using Dorvorio.Shared.Models.Internal;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dorvorio.Core.Portfolio
{
    using AuditInfo = Dorvorio.Shared.Models.Generic.AuditInfo.AuditInfo;

    /// <summary>
    /// Stored form of a scenario (its MetaData.json). Map objects in the settings are stored as
    /// their identifier parameters (name, content id, content type, data type) and found again on
    /// load.
    /// </summary>
    public class ScenarioDto
    {
        /// <summary>
        /// Created once and shared by both directions; the converter applies wherever an identifier
        /// appears anywhere in the settings tree.
        /// </summary>
        private static readonly JsonSerializer SettingsSerializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            Converters = { new MapObjectIdentifierConverter() }
        });

        public string ContentType { get; set; } = ContentTypeConstants.Scenario;
        public Guid ContentId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public AuditInfoDto AuditInfo { get; set; }
        /// <summary>
        /// Kept as raw JSON; only Deserialize turns it into PortfolioViewSettings.
        /// </summary>
        public JToken Settings { get; set; }

        public ScenarioDto()
        {
        }

        public ScenarioDto(Scenario scenario)
        {
            ContentId = scenario.ContentId;
            Name = scenario.Name;
            Description = scenario.Description;
            AuditInfo = scenario.AuditInfo != null ? new AuditInfoDto(scenario.AuditInfo) : null;
            Settings = scenario.Settings != null ? JToken.FromObject(scenario.Settings, SettingsSerializer) : null;
        }

        public Scenario Deserialize()
        {
            return new Scenario(Name, Description, ContentId,
                AuditInfo != null ? new AuditInfo(AuditInfo) : null,
                Settings?.ToObject<PortfolioViewSettings>(SettingsSerializer));
        }

        /// <summary>
        /// Writes any map object identifier as its four parameters and reads them back as a
        /// MapObjectIdentifier.
        /// </summary>
        private class MapObjectIdentifierConverter : JsonConverter
        {
            /// <summary>
            /// True for the interface and every implementer, so any identifier-typed value goes
            /// through this converter.
            /// </summary>
            public override bool CanConvert(Type objectType) => typeof(IMapObjectIdentifier).IsAssignableFrom(objectType);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var identifier = (IMapObjectIdentifier)value;
                // Written as a four-string array: name, content id in its default Guid text,
                // content type, then the data type as text.
                serializer.Serialize(writer, new[] { identifier.NameRef, identifier.ContentId.ToString(), identifier.ContentType, identifier.DataType.ToString() });
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var parameters = serializer.Deserialize<string[]>(reader);
                // Always builds a MapObjectIdentifier whatever the declared type, so the target
                // property must accept that class; a JSON null gives null.
                return parameters == null ? null : new MapObjectIdentifier(parameters);
            }
        }
    }
}
