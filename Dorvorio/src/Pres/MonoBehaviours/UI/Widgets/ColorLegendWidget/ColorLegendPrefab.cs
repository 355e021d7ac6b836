/*
 * Builds a legend of labeled color swatches for one attribute of a map sublayer. Init creates a
 * swatch for each value whose label is not already shown, takes its color from the color manager
 * and slots it alphabetically into the grid layout. Hydrocarbon-type values containing "/" or
 * "AND" get a gray base with stripe colors for their components, and the "Theme" attribute is
 * always gray. Init can be called again to add values, SetTheme restyles the header and every
 * swatch, and Clear destroys all swatches so a later Init starts empty.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Util;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.Colors;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.UI.Widgets.ColorLegendWidget
{
    public class ColorLegendPrefab : MonoBehaviour
    {
        [SerializeField] TMP_Text _legendHeaderText;
        /// <summary>
        /// Swatches currently in the layout; their first TMP_Text label is the key used to detect
        /// duplicates and to sort.
        /// </summary>
        public List<LabeledColorLegend> _labeledColorLegends;
        [SerializeField] private LabeledColorLegend _labeledColorLegendPrefab;
        [SerializeField] private GridLayoutGroup _colorsLayout;
        public string ColorSectionName;
        public MapObjectSubLayer SubLayer;

        public void Init(string attributeName, List<string> legendValues, MapObjectSubLayer subLayer, string tintHeaderName = null)
        {
            SubLayer = subLayer;
            // The header shows tintHeaderName when one is given, but ColorSectionName always keeps
            // the attribute name, because component colors are looked up under it.
            _legendHeaderText.text = tintHeaderName ?? attributeName;
            ColorSectionName = attributeName;
            var defaultBlendingColor = Color.gray;

            Color[] blendColors = { Color.gray, Color.gray };
            NamedColor currentColor = new NamedColor();

            foreach (var value in legendValues)
            {
                // Exact, case-sensitive comparison of the raw value against existing label text,
                // so overlapping lists passed to repeated Init calls add only the new values.
                if (!_labeledColorLegends.Exists(x => x.GetComponentInChildren<TMP_Text>().text.Equals(value)))
                {
                    var legend = Instantiate(_labeledColorLegendPrefab, _colorsLayout.RectTr());
                    RGB rgb = AppManagers.Singleton<AppManagers.ColorManager>.Instance.GetColor(attributeName, value);
                    currentColor = new NamedColor(value, rgb.ToUnityColor());

                    string upperCaseValue = value.ToUpper();
                    // Only the attribute that the color manager resolves to "Hydrocarbon type"
                    // gets blended swatches; other attributes keep the single color from GetColor.
                    if (AppManagers.Singleton<AppManagers.ColorManager>.Instance.ColorAttributeName(attributeName) == "Hydrocarbon type")
                    {
                        if (upperCaseValue.Contains("/") || upperCaseValue.Contains("AND"))
                        {
                            var components = MaterialFactory.SplitHcTypeToComponents(upperCaseValue);
                            // The swatch name is rebuilt from the first two split components,
                            // uppercased and joined by "/", over a gray base.
                            currentColor = new NamedColor(components[0].ToUpper() + "/" + components[1].ToUpper(), defaultBlendingColor);

                            var individualComponents = MaterialFactory.HcTypeToComponents(upperCaseValue);
                            // One stripe color per component, each looked up lowercased under the
                            // attribute name, so the array length follows the component count.
                            blendColors = new Color[individualComponents.Length];
                            for (int j = 0; j < individualComponents.Length; j++)
                            {
                                blendColors[j] = AppManagers.Singleton<AppManagers.ColorManager>.Instance.GetColor(ColorSectionName, individualComponents[j].ToLower()).ToUnityColor();
                            }

                            currentColor.StrippedColor = blendColors;
                        }
                    }

                    // Checked after the hydrocarbon branch, so a "Theme" attribute ends up gray
                    // whatever the earlier steps chose.
                    if (string.Equals(attributeName, "Theme"))
                    {
                        currentColor = new NamedColor(value, defaultBlendingColor);
                    }

                    legend.Init(currentColor);
                    _labeledColorLegends.Add(legend);

                    // put alphabetically in the layout group (order can be removed, if we decide that legends in the color-section are in no particular order)
                    int siblingIndex;
                    // The new swatch is already the last child. The scan stops at the first child
                    // whose label sorts after it, ignoring case. Example: children "Gas", "Oil"
                    // plus new "Condensate" gives index 0. If no label sorts after it, the scan
                    // passes the swatch itself (compare 0) and ends at childCount, leaving it
                    // last.
                    for (siblingIndex = 0; siblingIndex < _colorsLayout.transform.childCount; siblingIndex++)
                    {
                        if (String.Compare(_colorsLayout.transform.GetChild(siblingIndex).GetComponentInChildren<TMP_Text>().text, legend.GetComponentInChildren<TMP_Text>().text,
                                StringComparison.OrdinalIgnoreCase) > 0) break;
                    }

                    legend.transform.SetSiblingIndex(siblingIndex);
                }
            }

            // As legends are now loaded individually, this sort will not do much, but in case of a bug, leaving this in won't damage the system
            _labeledColorLegends.Sort((x, y) =>
                String.Compare(x.GetComponentInChildren<TMP_Text>().text, y.GetComponentInChildren<TMP_Text>().text, StringComparison.OrdinalIgnoreCase));
            
            // Applies the current theme so swatches created in this call are styled like the
            // others.
            SetTheme(ApplicationSettings.Theme.UiStyle);
        }

        public string GetColorLegendHeader()
        {
            return _legendHeaderText.text;
        }

        public void SetLayout(Core.Util.CornerAlignment alignment)
        {
        }

        public void SetTheme(IUiStyle style)
        {
            _legendHeaderText.StyleText(TextType.Header3, style.UiMainFontColor);
            foreach (var legend in _labeledColorLegends)
            {
                legend.SetTheme(style);
            }
        }

        /// <summary>
        /// Destroys every swatch object and empties the list, so the duplicate check no longer
        /// skips any value.
        /// </summary>
        public void Clear()
        {
            foreach (var labeledColorLegend in _labeledColorLegends)
            {
                Destroy(labeledColorLegend.gameObject);
            }
            _labeledColorLegends.Clear();
        }

    }
}
