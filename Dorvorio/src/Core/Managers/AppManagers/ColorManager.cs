using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Models.API.Content;
using Dorvorio.Models.Colors;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.Colors;
using Dorvorio.Startup;
using Newtonsoft.Json;
using UnityEngine;

namespace Dorvorio.Core.Managers.AppManagers
{
    /// <summary>
    /// Colours of attribute values. An attribute name leads to a colour section (e.g. "Status"),
    /// whose mappings give each value a colour, either picked or taken from the library by id. The
    /// user orders a section's mappings and turns them on or off; among the active ones a later
    /// mapping overrides an earlier one. Values without a colour get FallbackGrayColor.
    /// </summary>
    public class ColorManager : Singleton<ColorManager>
    {
        private const string AttributeColorMappingType = "AttributeColorMapping";
        private const string CompaniesSection = "Companies";
        private const string HydrocarbonTypeSection = "Hydrocarbon type";

        public static readonly RGB FallbackGrayColor = new RGB(128, 128, 128);

        /// <summary>
        /// The colour library: every named colour, its Type being its section.
        /// </summary>
        public readonly List<ColorRGB> PresetRGBColor = new List<ColorRGB>();
        public readonly List<ColorMapping> PresetColorMappings = new List<ColorMapping>();
        /// <summary>
        /// The id of each section's "Default" mapping, built from the library.
        /// </summary>
        public readonly Dictionary<string, Guid> DefaultGuid = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<Guid, bool> DefaultGuidActiveState = new Dictionary<Guid, bool>();
        /// <summary>
        /// Per section, the mappings in the user's order with their on or off state.
        /// </summary>
        public readonly List<ColorMappingLocalSettings> ColorMappingLocalSetting = new List<ColorMappingLocalSettings>();

        private readonly Dictionary<string, string> _attributeColorMappings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public ColorDataModalState ColorDataModalState { get; set; }

        /// <summary>
        /// Raised with a section name when its mappings change, so its colours are drawn again.
        /// </summary>
        public Action<string> OnMappingLayerUpdated;
        public Action<ColorRGB> OnColorRgbUpdated;
        public Action<ColorRGB> OnColorRgbDeleted;

        public IEnumerable<string> ColorSections =>
            PresetColorMappings.Select(m => m.DataAttributeName).Distinct(StringComparer.OrdinalIgnoreCase);

        public IEnumerable<string> ColorRgbSections =>
            PresetRGBColor.Select(c => c.Type).Distinct(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Starts from the user's stored mapping order and states.
        /// </summary>
        public ColorManager()
        {
            var stored = ApplicationSettings.UserPreferences?.ColorMappingCloudUserSettings;
            if (stored != null)
            {
                foreach (var setting in stored)
                {
                    var states = new Dictionary<Guid, bool>();
                    for (var i = 0; i < setting.ColorMapId.Count; i++)
                    {
                        states[setting.ColorMapId[i]] = i < setting.ColorMapPreference.Count && setting.ColorMapPreference[i];
                    }
                    ColorMappingLocalSetting.Add(new ColorMappingLocalSettings(setting.SectionName, states));
                }
            }
        }

        #region Attribute names

        /// <summary>
        /// Loads the stored attribute-to-section names (names loaded later replace earlier ones),
        /// and starts loading the colour library and the mappings.
        /// </summary>
        public void GetAttributeColorMapping()
        {
            _ = Singleton<ColorDataModalServices>.Instance;
            SessionManager.Instance.WebClient.GetAllCosmosItemsOfType(AttributeColorMappingType, (request, response) =>
            {
                if (!response.IsNonNullAndSuccess())
                {
                    Debug.LogError("GetAttributeColorMapping failed. " + response.FormatMessage());
                    return;
                }

                var result = JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(response.DataAsText)?.result;
                var mappings = result == null ? null : JsonConvert.DeserializeObject<AttributeColorMapping[]>(result.ToString());
                foreach (var mapping in mappings ?? new AttributeColorMapping[0])
                {
                    if (mapping?.Mappings == null) continue;
                    foreach (var pair in mapping.Mappings) _attributeColorMappings[pair.Key] = pair.Value;
                }
            });
        }

        public Dictionary<string, string> GetAttributeColorMappings() =>
            new Dictionary<string, string>(_attributeColorMappings, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The colour section an attribute is coloured by; an attribute without one is its own
        /// section name.
        /// </summary>
        public string ColorAttributeName(string attributeName)
        {
            if (attributeName == null) return null;
            return _attributeColorMappings.TryGetValue(attributeName, out var section) ? section : attributeName;
        }

        #endregion

        #region Colours

        /// <summary>
        /// The colour of an attribute value, from the active mappings of the attribute's section.
        /// </summary>
        public RGB GetColor(string attributeName, string value)
        {
            if (value == null) return FallbackGrayColor;
            return CombinedColor(ColorAttributeName(attributeName)).TryGetValue(value, out var color) ? color : FallbackGrayColor;
        }

        public RGB GetLicenceeColor(string company) => GetColor(CompaniesSection, company);

        public RGB GetHcTypeColor(string hcType) => GetColor(HydrocarbonTypeSection, hcType);

        /// <summary>
        /// Every value of the section with its colour from the active mappings, later ones
        /// overriding earlier ones; keys are lower case and looked up ignoring case.
        /// </summary>
        public Dictionary<string, RGB> CombinedColor(string section)
        {
            var colors = new Dictionary<string, RGB>(StringComparer.OrdinalIgnoreCase);
            foreach (var mapping in GetOrderedMappings(section).Where(m => GetColorMappingActiveState(section, m.ContentId)))
            {
                foreach (var mapped in mapping.MappedValues) colors[mapped.Key.ToLower()] = GetMappedColor(mapped.Value);
            }
            return colors;
        }

        /// <summary>
        /// The section's library colours by name.
        /// </summary>
        public Dictionary<string, RGB> GetSectionColorsDictionary(string section)
        {
            var colors = new Dictionary<string, RGB>(StringComparer.OrdinalIgnoreCase);
            foreach (var color in GetSectionElements(section)) colors[color.Name] = color.Color;
            return colors;
        }

        public IEnumerable<RGB> GetSectionColors(string section) => GetSectionElements(section).Select(c => c.Color);

        public IEnumerable<string> GetSectionElementNames(string section) => GetSectionElements(section).Select(c => c.Name);

        public bool TryGetColorSection(string section) => section != null && ColorRgbSections.Contains(section, StringComparer.OrdinalIgnoreCase);

        public ColorRGB GetSectionElementRGBFromId(Guid contentId) => PresetRGBColor.FirstOrDefault(c => c.ContentId == contentId);

        public RGB GetSectionElementColorFromId(Guid contentId) => GetSectionElementRGBFromId(contentId)?.Color ?? FallbackGrayColor;

        private IEnumerable<ColorRGB> GetSectionElements(string section) =>
            PresetRGBColor.Where(c => string.Equals(c.Type, section, StringComparison.OrdinalIgnoreCase));

        private RGB GetMappedColor(IMappedColor mappedColor) =>
            mappedColor.Color ?? GetSectionElementColorFromId(mappedColor.ContentId);

        #endregion

        #region Mapping settings

        /// <summary>
        /// Mappings of the section in the user's order; mappings the user never ordered come last.
        /// </summary>
        private IEnumerable<ColorMapping> GetOrderedMappings(string section)
        {
            var order = GetSectionLocalSetting(section)?.ColorSectionLocalUserSetting.Keys.ToList() ?? new List<Guid>();
            return PresetColorMappings
                .Where(m => string.Equals(m.DataAttributeName, section, StringComparison.OrdinalIgnoreCase))
                .OrderBy(m => order.Contains(m.ContentId) ? order.IndexOf(m.ContentId) : int.MaxValue);
        }

        public ColorMappingLocalSettings GetSectionLocalSetting(string section) =>
            ColorMappingLocalSetting.FirstOrDefault(s => string.Equals(s.SectionName, section, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// A mapping the user never set is on only if it is its section's default mapping.
        /// </summary>
        public bool GetColorMappingActiveState(string section, Guid mapId)
        {
            var setting = GetSectionLocalSetting(section);
            if (setting != null && setting.ColorSectionLocalUserSetting.TryGetValue(mapId, out var isActive)) return isActive;
            return DefaultGuidActiveState.TryGetValue(mapId, out var defaultActive) && defaultActive;
        }

        public void AddUpdateColorMappingSetting(string section, Guid mapId, bool isActive)
        {
            var setting = GetSectionLocalSetting(section);
            if (setting == null)
            {
                setting = new ColorMappingLocalSettings(section, new Dictionary<Guid, bool>());
                ColorMappingLocalSetting.Add(setting);
            }
            setting.ColorSectionLocalUserSetting[mapId] = isActive;
        }

        /// <summary>
        /// Stores the section's order and states in the user's preferences.
        /// </summary>
        public void AddUpdateColorMappingUserSetting(string section)
        {
            var stored = ApplicationSettings.UserPreferences?.ColorMappingCloudUserSettings;
            var setting = GetSectionLocalSetting(section);
            if (stored == null || setting == null) return;

            var existing = stored.FirstOrDefault(s => string.Equals(s.SectionName, setting.SectionName, StringComparison.OrdinalIgnoreCase));
            if (existing != null) stored.Remove(existing);
            stored.Add(new ColorMappingCloudUserSetting(setting.SectionName,
                setting.ColorSectionLocalUserSetting.Keys.ToList(),
                setting.ColorSectionLocalUserSetting.Values.ToList()));
        }

        /// <summary>
        /// Adds the stored custom mappings that are not preset yet. Their state stays as the user
        /// left it; new ones start off.
        /// </summary>
        public void AddToPresetColorMapping()
        {
            foreach (var mapping in Singleton<ColorDataModalServices>.Instance.CustomColorMappings)
            {
                if (PresetColorMappings.Any(m => m.ContentId == mapping.ContentId)) continue;
                PresetColorMappings.Add(mapping);

                var setting = GetSectionLocalSetting(mapping.DataAttributeName);
                if (setting == null || !setting.ColorSectionLocalUserSetting.ContainsKey(mapping.ContentId))
                    AddUpdateColorMappingSetting(mapping.DataAttributeName, mapping.ContentId, false);
            }
        }

        #endregion
    }
}
