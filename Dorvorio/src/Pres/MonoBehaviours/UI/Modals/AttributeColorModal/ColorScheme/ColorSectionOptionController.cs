/*
 * Drives the color-section drawer of the color data modal. It keeps the sub-option toggles of one
 * attribute, fills the modal's library color grid from the last toggled mapping, and tints legend
 * rows by whether their value belongs to an active mapping. _activeColorMap holds those values as
 * lower-cased keys: GenerateLibraryColorGrid adds to it, RemoveSelectedActiveMap removes from it
 * and CheckForOverrides reads it. InitController must run first, because it sets SubOption,
 * fetches the modal and hooks MainDrawerOpen to OnDrawerClosed. A mapping named "Default" is
 * handled apart: its values are never marked active and all its rows get full tint.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Managers;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.ColorLegends;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.Colors;
using Dorvorio.Models.Colors;
using UnityEngine;

using UnityEngine.UI;
using Toggle = UnityEngine.UI.Toggle;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor.ColorScheme;

namespace Dorvorio.pres.MonoBehaviours.UI.Modals.AttributeColorModal.ColorScheme {
    public class ColorSectionOptionController : MonoBehaviour {
        /// <summary>
        /// Lower-cased attribute value name to active flag; only true is ever stored.
        /// </summary>
        private Dictionary<string, bool> _activeColorMap = new Dictionary<string, bool>();
        public ColorDataModal _colorModal;
        public List<ColorSectionSubOption> SubOption { get; set; }
        /// <summary>
        /// Starts open; changes reach OnDrawerClosed only after InitController assigns
        /// OnValueChanged.
        /// </summary>
        public BoolWatchable MainDrawerOpen = new BoolWatchable(initialValue: true);

        public void InitController(List<ColorSectionSubOption> subOption) {
            SubOption = subOption;
            _colorModal = UiManager.Instance.Modals.GetModal<ColorDataModal>();
            MainDrawerOpen.OnValueChanged = OnDrawerClosed;
        }

        /// <summary>
        /// The toggle leaves SubOption before it is destroyed, so later LastOrDefault lookups no
        /// longer see it. Unity's Destroy takes effect at the end of the frame.
        /// </summary>
        public void DeleteSubOptions(ColorSectionSubOption deleteSubOption) {
            SubOption.Remove(deleteSubOption);
            Destroy(deleteSubOption.gameObject);
            _colorModal.DeleteColorMapping(deleteSubOption.ColorMap);
        }

        /// <summary>
        /// When no value is active, removal and re-tinting are skipped, but the mapping is still
        /// saved as inactive. Non-Default mappings also update the user setting for the attribute.
        /// </summary>
        public void RemoveSelectedActiveMap(ColorMapping colorMapping) {
            if (_activeColorMap.Any()) {
                foreach (var keyVal in colorMapping.MappedValues) {
                    // Keys are stored lower-cased, so a mixed-case MappedValues key is removed by
                    // its lower-cased form.
                    if (_activeColorMap.Keys.Contains(keyVal.Key, System.StringComparer.OrdinalIgnoreCase)) {
                        _activeColorMap.Remove(keyVal.Key.ToLower());
                    }
                }

                if (colorMapping.Name != "Default") {
                    CheckForOverrides(_colorModal._content._libraryColorGridLayout.GetActiveLegendItems());
                }
            }
            ColorManager.Instance.AddUpdateColorMappingSetting(colorMapping.DataAttributeName, colorMapping.ContentId, isActive: false);

            if (colorMapping.Name != "Default") {
                ColorManager.Instance.AddUpdateColorMappingUserSetting(colorMapping.DataAttributeName);
            }
        }

        private void OnDrawerClosed() {
            if (!SubOption.Any()) return; // fix for attribute menu openning
            // Opening rebuilds the grid from the last toggled option. Closing shows library colors
            // for the last toggled option, or for the first option when none is on, with the
            // header taken from the first option's attribute.
            if (MainDrawerOpen.Value) {
                GetLastSelectedOption();
            } else {
                var selectedOption = SubOption.LastOrDefault(x => x.GetToggleValue());
                var defaultColors = GetSectionColorFromLibrary(selectedOption == null ? SubOption[0].ColorMap : selectedOption.ColorMap);
                _colorModal._content._libraryColorGridLayout.InitLayout(defaultColors);
                _colorModal._content._libraryLayoutHeader.text = SubOption[0].ColorMap.DataAttributeName;
            }
        }

        /// <summary>
        /// With nothing toggled, the grid and every active value are cleared; otherwise the grid is
        /// rebuilt from the last toggled option, merging selectedOptionMapping when it is given.
        /// </summary>
        public void GetLastSelectedOption(ColorMapping selectedOptionMapping = null) {
            var lastSelectedSubOption = SubOption.LastOrDefault(x => x.GetToggleValue());
            if (lastSelectedSubOption == null) {
                _colorModal._content._libraryColorGridLayout.Clear();
                _activeColorMap.Clear();
            } else {
                GenerateLibraryColorGrid(lastSelectedSubOption, selectedOptionMapping);
            }
        }

        /// <summary>
        /// Active values are only ever added here, so values from earlier mappings stay active
        /// until RemoveSelectedActiveMap or an all-off state clears them. After the grid is filled,
        /// rows are tinted against the map, or all at full tint for the Default mapping.
        /// </summary>
        private void GenerateLibraryColorGrid(ColorSectionSubOption lastSelectedSubOption, ColorMapping selectedOptionMapping = null) {
            var colorMapping = lastSelectedSubOption.ColorMap;
            _colorModal._content._libraryLayoutHeader.text = colorMapping.DataAttributeName;
            _colorModal._content._libraryColorGridLayout.Clear();

            // Load the active colors of the selected map into the hash map
            if (lastSelectedSubOption.ColorMap.Name != "Default") {
                foreach (var keyVal in colorMapping.MappedValues) {
                    if (!_activeColorMap.ContainsKey(keyVal.Key.ToLower())) {
                        _activeColorMap.Add(keyVal.Key.ToLower(), true);
                    }
                }
            }

            // Load the newly loaded color from user defined color mapping
            if (selectedOptionMapping != null && lastSelectedSubOption.ColorMap.Name != "Default") {
                foreach (var keyVal in selectedOptionMapping.MappedValues) {
                    if (!_activeColorMap.ContainsKey(keyVal.Key.ToLower())) {
                        _activeColorMap.Add(keyVal.Key.ToLower(), true);
                    }
                }
            }

            var libraryColorMap = GetSectionColorFromLibrary(lastSelectedSubOption.ColorMap, selectedOptionMapping);
            _colorModal._content._libraryColorGridLayout.InitLayout(libraryColorMap);
            if (lastSelectedSubOption.ColorMap.Name != "Default") {
                CheckForOverrides(_colorModal._content._libraryColorGridLayout.GetActiveLegendItems());
            } else {
                RefreshLegendItemTint(_colorModal._content._libraryColorGridLayout.GetActiveLegendItems());
            }
        }

        /// <summary>
        /// Starts from ColorManager's colors for the first option's attribute and overwrites or
        /// adds each mapped value. Picker values use their own color, or the default when it is
        /// unset; other values use the color of the section element with their ContentId. Example:
        /// section {a: red, b: blue} with mapping {b: picker green} yields a red and b green.
        /// </summary>
        private List<NamedColor> GetSectionColorFromLibrary(ColorMapping lastSelectedSubOption, ColorMapping selectedOptionMapping = null) {
            var libraryColorMap = new List<NamedColor>();
            var keyValuePair = ColorManager.Instance.GetSectionColorsDictionary(SubOption[0].ColorMap.DataAttributeName);

            foreach (var value in lastSelectedSubOption.MappedValues) {
                if (value.Value.GetType() == typeof(ColorFromColorPicker)) {
                    keyValuePair[value.Key] = value.Value.Color.GetValueOrDefault();
                } else {
                    keyValuePair[value.Key] = ColorManager.Instance.GetSectionElementColorFromId(value.Value.ContentId);
                }
            }

            if (selectedOptionMapping != null) {
                // The new mapping's legends shoud be appended to the legends of the current mapping
                if (selectedOptionMapping.ContentId.Equals(lastSelectedSubOption.ContentId)) {
                    foreach (var keyValPair in selectedOptionMapping.MappedValues.Where(keyVal =>
                        !lastSelectedSubOption.MappedValues.Keys.Contains(keyVal.Key, System.StringComparer.OrdinalIgnoreCase))) {
                        keyValuePair[keyValPair.Key] = keyValPair.Value.GetType() == typeof(ColorFromColorPicker) ? keyValPair.Value.Color.GetValueOrDefault() : ColorManager.Instance.GetSectionElementColorFromId(keyValPair.Value.ContentId);
                    }
                }
            }

            foreach (var keyVal in keyValuePair) {
                var name = keyVal.Key;
                var color = keyVal.Value;
                // Alpha is always set to 1.
                libraryColorMap.Add(new NamedColor(name, color.ToUnityColor(1f)));
            }
            return libraryColorMap;
        }
        /// <summary>
        /// Example: with "oak" active, a row labelled "Oak" gets full tint and the active
        /// indicator, and every other row gets half tint and no indicator.
        /// </summary>
        private void CheckForOverrides(IEnumerable<ColorLegendItem> activeLegend) {
            foreach (var row in activeLegend) {
                var attributeValueName = row.GetLabelText().ToLower();

                if (_activeColorMap.ContainsKey(attributeValueName) && _activeColorMap[attributeValueName]) {
                    row.SetTint(1, 1);
                    row.SetColorLegendButtonActiveIndicator(true);
                } else {
                    row.SetTint(0.5f, 0.5f);
                    row.SetColorLegendButtonActiveIndicator(false);
                }
            }
        }
        /// <summary>
        /// Used for the Default mapping: every row gets full tint and none is marked active.
        /// </summary>
        private void RefreshLegendItemTint(IEnumerable<ColorLegendItem> activeLegend) {
            foreach (var row in activeLegend) {
                row.SetTint(1, 1);
                row.SetColorLegendButtonActiveIndicator(false);
            }
        }
    }
}
