/*
 * Groups ColorMap instances by attribute (section) name and routes each new override color to the
 * right map. When the attribute has no section yet, it creates the section together with its first
 * entry. TryGetColorScheme matches section names ignoring case. OverrideColor is the per-value
 * record the maps hold: a color list, the selected position in it and a content id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.Managers;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.Colors;

using UnityEngine;

namespace Dorvorio.pres.MonoBehaviours.UI.Modals.AttributeColorModal.ColorScheme {
    public class ColorScheme {
        private Dictionary<string, ColorMap> _colorSectionDictionary; // Key -> LayerName,  value -> LayerElementMaps([]elementName vs Ovveride nColors)
        private static RGB FallbackGrayColor => new RGB(120, 120, 120);
        public ColorScheme(Dictionary<string, ColorMap> colorSectionDictionary) {
            _colorSectionDictionary = colorSectionDictionary;
        }

        private IEnumerable<string> GetSectionNames() => _colorSectionDictionary.Keys.ToArray();

        /// <summary>
        /// True when any section name equals attribute ignoring case; it returns no scheme.
        /// </summary>
        public bool TryGetColorScheme(string attribute) {
            var colorList = GetSectionNames();
            return colorList.Any(section => string.Equals(section, attribute, StringComparison.OrdinalIgnoreCase));
        }

        public ColorMap GetColorMap(string colorSectionName) {
            // Null when no section name matches ignoring case.
            return !TryGetColorScheme(colorSectionName) ? null : _colorSectionDictionary[colorSectionName];
        }

        /// <summary>
        /// A new attribute gets the same first list as ColorMap.AddOverrideColor: [default, custom]
        /// selected at index 1, or only [custom] at index 0 when ColorManager returns the gray
        /// fallback. A new Guid becomes the entry's content id.
        /// </summary>
        public void AddToColorSectionDictionary(string attributeColorName, string selectedAttributeValue,
            Color customColor) {
            //Add Layer
            if (!TryGetColorScheme(attributeColorName)) {
                //This is the first override color of this type of layer.
                var listRGB = new List<RGB>();
                var defaultColor = ColorManager.Instance.GetColor(attributeColorName, selectedAttributeValue);
                if (!defaultColor.Equals(FallbackGrayColor)) // The fallback color is not kept as default color.
                    listRGB.Add(defaultColor);
                listRGB.Add(customColor.ToRgb());
                
                var colorMap = new Dictionary<string, OverrideColor>();
                colorMap.Add(selectedAttributeValue, new OverrideColor(listRGB, listRGB.Count-1, System.Guid.NewGuid()));
                _colorSectionDictionary.Add(attributeColorName, new ColorMap(colorMap));
            }
            //Add Element in existing layer_element
            else {
                _colorSectionDictionary[attributeColorName].AddOverrideColor(attributeColorName,selectedAttributeValue, customColor);
            }
        }

        /// <summary>
        /// Cloud entries keep the DTO's colors and ContentId and start with index 0 selected, while
        /// locally added entries select their last color.
        /// </summary>
        public void AddOverrideColorFromCloud(OverrideColorDto overrideColorDto) {
            //Add Layer
            if (!TryGetColorScheme(overrideColorDto.AttributeName)) {
                var colorMap = new Dictionary<string, OverrideColor>();
                colorMap.Add(overrideColorDto.AttributeValueName, new OverrideColor(overrideColorDto.OverrideColors, 0, overrideColorDto.ContentId));
                _colorSectionDictionary.Add(overrideColorDto.AttributeName, new ColorMap(colorMap));
            }
            //Add Element in existing layer_element
            else {
                _colorSectionDictionary[overrideColorDto.AttributeName].AddOverrideColorFromCloud(overrideColorDto);
            }
        }
    }

    /// <summary>
    /// SelectedIndex points into OverrideColors and is read there by ColorMap.GetColor, so it must
    /// stay in range whenever the list changes. ContentId cannot change after construction.
    /// </summary>
    public class OverrideColor {
        public List<RGB> OverrideColors;
        public int SelectedIndex;
        public System.Guid ContentId { get; }

        public OverrideColor(List<RGB> overrideColors, int selectedIndex, System.Guid guid) {
            OverrideColors = overrideColors;
            SelectedIndex = selectedIndex;
            ContentId = guid;
        }
    }
}
