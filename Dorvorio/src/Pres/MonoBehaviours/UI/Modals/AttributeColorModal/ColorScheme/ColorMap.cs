/*
 * Stores, for one color section, each attribute value's list of candidate colors and which one is
 * selected, and resolves a value to its displayed color. AddOverrideColor seeds a new list with
 * the value's current ColorManager color unless that is the gray fallback.
 * AddOverrideColorFromCloud takes a stored list as is and never replaces an existing entry.
 * SetOverrideColorIndex and GetDefaultColor move the selection that GetColor reads.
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
    public class ColorMap {
        /// <summary>
        /// Keyed by attribute value name. The constructor keeps the caller's dictionary rather than
        /// a copy, so both see the same entries.
        /// </summary>
        private Dictionary<string, OverrideColor> _colorValues;

        private static RGB FallbackGrayColor => new RGB(120, 120, 120);

        public ColorMap(Dictionary<string, OverrideColor> colorValue) {
            _colorValues = colorValue;
        }

        /// <summary>
        /// An unknown value gets gray 120,120,120; a known one reads OverrideColors at
        /// SelectedIndex, so that index must stay inside the list.
        /// </summary>
        public RGB GetColor(string attributeValue) {
            var tempRGB = FallbackGrayColor;
            if (_colorValues.TryGetValue(attributeValue, out var value)) {
                tempRGB = value.OverrideColors[value.SelectedIndex];
            }

            return tempRGB;
        }

        /// <summary>
        /// Returns the stored list itself, so a caller that changes it changes this map. An unknown
        /// value gets a new empty list.
        /// </summary>
        public List<RGB> GetColorCollection(string attributeValue) {
            var tempRGB = new List<RGB>();
            if (_colorValues.TryGetValue(attributeValue, out var value)) {
                tempRGB = value.OverrideColors;
            }
            return tempRGB;
        }

        public string[] GetSectionElementNames() {
            return _colorValues.Keys.ToArray();
        }

        public IEnumerable<OverrideColor> GetOverrideColorCollection() {
            return _colorValues.Values;
        }

        /// <summary>
        /// Example: a new value whose ColorManager color is red gets [red, custom] with index 1; if
        /// ColorManager returns the gray fallback, it gets [custom] with index 0. For an existing
        /// value, a color already in the list leaves everything unchanged, including the selection;
        /// otherwise the color is appended and selected.
        /// </summary>
        public void AddOverrideColor(string attributeColorName, string sectionElementName, Color overrideColor) {
            if (_colorValues.ContainsKey(sectionElementName)) {
                if (_colorValues[sectionElementName].OverrideColors.Contains(overrideColor.ToRgb())) return;
                _colorValues[sectionElementName].OverrideColors.Add(overrideColor.ToRgb());
                _colorValues[sectionElementName].SelectedIndex = _colorValues[sectionElementName].OverrideColors.Count -1;
            }
            else {
                var rgbList = new List<RGB>();
                var defaultColor = ColorManager.Instance.GetColor(attributeColorName, sectionElementName);
                if (!defaultColor.Equals(FallbackGrayColor)) // The fallback color is not kept as default color.
                    rgbList.Add(defaultColor);
                rgbList.Add(overrideColor.ToRgb());
                _colorValues.Add(sectionElementName, new OverrideColor(rgbList, rgbList.Count -1, Guid.NewGuid()));
            }
        }

        public void AddOverrideColorFromCloud(OverrideColorDto overrideColorDto) {
            //Not allowing changing the color of the already modified values.
            if (_colorValues.Keys.Contains(overrideColorDto.AttributeValueName, StringComparer.OrdinalIgnoreCase)) return;
            _colorValues.Add(overrideColorDto.AttributeValueName, new OverrideColor(overrideColorDto.OverrideColors, 0, overrideColorDto.ContentId));
        }

        /// <summary>
        /// Throws KeyNotFoundException when the element is absent. If several entries equal
        /// selectedColor, the last one wins; if none does, SelectedIndex keeps its old value.
        /// </summary>
        public void SetOverrideColorIndex(string sectionElementName, RGB selectedColor) {
            var index = 0;
            foreach (var color in _colorValues[sectionElementName].OverrideColors) {
                if (color.Equals(selectedColor)) {
                    _colorValues[sectionElementName].SelectedIndex = index;
                }
                index++;
            }
        }

        /// <summary>
        /// Resets the selection to the first entry as a side effect. An unknown name returns gray
        /// and changes no state.
        /// </summary>
        public Color GetDefaultColor(string sectionElementName) {
            if (!_colorValues.ContainsKey(sectionElementName)) return Color.gray;
            _colorValues[sectionElementName].SelectedIndex = 0;
            return _colorValues[sectionElementName].OverrideColors.FirstOrDefault().ToUnityColor(1);
        }
    }
}
