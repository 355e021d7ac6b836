/*
 * Docked widget that draws a depth color legend for one 2D surface chosen from a dropdown. The
 * dropdown lists the surface manager's surfaces whose matching map sublayer is enabled, and
 * _dropdownSurfaceIds holds their ids in option order. Init(Guid) binds to a surface: it
 * subscribes to the surface's gradient and color-range events and the manager's update event,
 * derives a unit from the surface's domain and redraws the legend. UpdateColorBar rebuilds the
 * bars from the cached step, depth range and gradient. It uses solid swatches, or gradient
 * segments when more than ten bars would be needed. If no surface is listed at start, Refresh
 * waits for the first surface update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers;
using Dorvorio.Models.ApplicationSettings.Layout;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.Colors;
using Dorvorio.Shared.Models.Surfaces;
using Dorvorio.Startup;
using Dorvorio.Surfaces;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.UI.Widgets.HoverInfoWidget
{
    public class SurfaceLegendWidget : Dockables.UiWidget
    {
        [SerializeField] private GameObject surfaceLegendTransform;
        [SerializeField] private GameObject imagePrefab;
        [SerializeField] private Image backgroundImage;
        [SerializeField] private TMP_Text noSurfacesText;
        /// <summary>
        /// Stays Guid.Empty until Init runs; AddOptionsToDropdown redraws the bars only once it is
        /// set.
        /// </summary>
        private Guid _surfaceId = Guid.Empty;
        [SerializeField] private TMP_Dropdown _dropdownTmp;
        private SurfaceObject2D surfaceObject2D;
        private Vector2 _surfacePosition = new Vector2(0, 0);
        /// <summary>
        /// Used in UpdateColorBar as the rounding step and the depth width of one legend section.
        /// </summary>
        private int colorsSections;
        /// <summary>
        /// Index into the gradients of the SurfaceGradients component on the legend container.
        /// </summary>
        private int gradientIndex;
        /// <summary>
        /// x is the minimum and y the maximum of the depth range chosen in the surface's popup
        /// settings.
        /// </summary>
        private Vector2 minMaxDepth;
        /// <summary>
        /// Suffix appended to numeric labels; it is set in Init from the surface domain.
        /// </summary>
        private string unit = "";
        /// <summary>
        /// Surface ids in the same order as the dropdown options, so an option index maps straight
        /// to an id.
        /// </summary>
        private List<Guid> _dropdownSurfaceIds = new List<Guid>();

        #region -  Widget Initialization

        // ==============================
        // Init and Setup
        // ==============================

        protected override Dockables.UiWidget InitWidget()
        {
            // If any surface is listed, the widget binds to the surface manager's first surface.
            // Otherwise it subscribes Refresh to wait for one.
            AddOptionsToDropdown(new Guid[0]);
            if (_dropdownTmp.options.Count > 0)
            {
                Init(DataManagerFactory.GetSurfaceManager()._surfaces[0].ContentId);
            }
            else
            {
                DataManagerFactory.GetSurfaceManager().OnSurfaceUpdated += Refresh;
            }

            // Removing before adding keeps the handler registered once if this runs again.
            _dropdownTmp.onValueChanged.RemoveListener(OnDropdownValueChanged);
            _dropdownTmp.onValueChanged.AddListener(OnDropdownValueChanged);
            return this;
        }

        public void Init(Guid surfaceId)
        {
            // Unhooks the previous surface first so its events stop redrawing this legend.
            if (surfaceObject2D != null)
            {
                surfaceObject2D.GradientIndexChanged -= UpdateGradient;
                surfaceObject2D.OnColorsRangeChanged -= ColorsRangeChanged;
            }
            // GetSurface can give null; then only the no-surfaces text is hidden and the theme is
            // applied.
            surfaceObject2D = DataManagerFactory.GetSurfaceManager().GetSurface(surfaceId);
            _surfaceId = surfaceId;
            if (surfaceObject2D != null)
            {
                // Each handler is removed and then added again, so rebinding, even to the same
                // surface, never registers one twice.
                DataManagerFactory.GetSurfaceManager().OnSurfaceUpdated -= AddOptionsToDropdown;
                surfaceObject2D.GradientIndexChanged -= UpdateGradient;
                surfaceObject2D.OnColorsRangeChanged -= ColorsRangeChanged;
                DataManagerFactory.GetSurfaceManager().OnSurfaceUpdated += AddOptionsToDropdown;
                surfaceObject2D.GradientIndexChanged += UpdateGradient;
                surfaceObject2D.OnColorsRangeChanged += ColorsRangeChanged;
                // Cached from the surface's popup settings; later changes arrive through
                // UpdateGradient and ColorsRangeChanged.
                gradientIndex = surfaceObject2D.SurfacePopupUserSettings.SelectedGradient;
                colorsSections = (int)surfaceObject2D.AmountOfColors;
                minMaxDepth = new Vector2(surfaceObject2D.SurfacePopupUserSettings.DepthRangeMinValue, surfaceObject2D.SurfacePopupUserSettings.DepthRangeMaxValue);

                // Meter gives " m", Millisecond " ms" and Feet " ft". TimeSeries, any other domain
                // or a name not in the enum gives no unit.
                string[] domainOptions = Enum.GetNames(typeof(Domain)).ToArray();
                if (surfaceObject2D.SurfaceClient.Domain != Domain.TimeSeries)
                {
                    if (domainOptions.Contains(surfaceObject2D.SurfaceClient.Domain.ToString()))
                    {
                        if (surfaceObject2D.SurfaceClient.Domain == Domain.Meter)
                        {
                            unit = " m";
                        }
                        else if (surfaceObject2D.SurfaceClient.Domain == Domain.Millisecond)
                        {
                            unit = " ms";
                        }
                        else if (surfaceObject2D.SurfaceClient.Domain == Domain.Feet)
                        {
                            unit = " ft";
                        }
                        else
                        {
                            unit = "";
                        }
                    }
                    else
                    {
                        unit = "";
                    }
                }
                else
                {
                    unit = "";
                }

                UpdateColorBar();
                // Rebuilds the dropdown so its selected option follows the newly bound surface.
                AddOptionsToDropdown(new Guid[0]);
            }

            noSurfacesText.gameObject.SetActive(false);

            SetThemeInherited(ApplicationSettings.Theme.UiStyle);
        }
        #endregion

        #region - UI updating
        protected override void SetThemeInherited(Theme.IUiStyle style)
        {
            Color backgroundColor = style.UiDark;
            // Light theme uses the light background and every other theme the dark one, both at
            // 75% alpha.
            if (ApplicationSettings.Theme.Index == (int)Theme.UiTheme.Light)
            {
                backgroundColor = style.UiLight;
            }
            backgroundImage.color = Utils.ColorTools.Alpha(backgroundColor, 0.75f);
            // The no-surfaces label is styled together with the legend texts, since it may lie
            // outside the legend container.
            foreach (TMP_Text text in surfaceLegendTransform.GetComponentsInChildren<TMP_Text>().Append(noSurfacesText).ToArray())
            {
                
                text.StyleText(TextType.Regular);
                text.color = style.UiMainFontColor;
            }
            _dropdownTmp.StyleDropdown(style, DropdownStyle.Secondary);
        }
        private void AddOptionsToDropdown(Guid[] surfacesGuids)
        {
            // The listener is detached while options and value change, so those changes do not
            // call Init. Every exit path adds it back.
            _dropdownTmp.onValueChanged.RemoveListener(OnDropdownValueChanged);
            _dropdownTmp.ClearOptions();
            Dictionary<Guid, string> names = new Dictionary<Guid, string>();

            // Here we assume that there can not be multiple 2d with same name
            foreach (ISurface surface in DataManagerFactory.GetSurfaceManager()._surfaces)
            {
                if (surface is not null)
                {
                    Layers.MapObjectSubLayer mapLayer = null;

                    // Finds the map sublayer whose ContentId matches this surface's sublayer. If
                    // several match, the last one in LayerManager.SubLayers wins.
                    var editableSublayer =
                        AppManagers.Singleton<AppManagers.ContentManager>.Instance.ContentFactory.GetSubLayerForContentId(surface.ContentId);

                    foreach (var layer in AppManagers.Singleton<AppManagers.LayerManager>.Instance.SubLayers)
                    {
                        var mapSubLayer = layer as Layers.MapObjectSubLayer;

                        if (mapSubLayer != null)
                        {
                            if (mapSubLayer.ContentId.Equals(editableSublayer.ContentId))
                            {
                                mapLayer = mapSubLayer;
                            }
                        }
                    }

                    if (mapLayer != null && mapLayer.IsEnabled) // sublayer is enabled
                    {
                        // TryAdd keeps the first name per ContentId. Option text and
                        // _dropdownSurfaceIds come from the same dictionary, whose Keys and Values
                        // enumerate in matching order.
                        names.TryAdd(surface.ContentId, surface.Name);
                    }
                }

            }

            _dropdownTmp.AddOptions(names.Values.ToList());
            _dropdownSurfaceIds = names.Keys.ToList();
            if (names.Count > 0 && surfaceObject2D is not null && surfaceObject2D.SurfaceClient is not null)
            {
                // When the bound surface is absent, FirstOrDefault yields a default pair with
                // Guid.Empty as key, so IndexOf gives -1.
                var current = names.FirstOrDefault(x => x.Key == surfaceObject2D.SurfaceClient.ContentId).Key;

                var currentIndex = names.Keys.ToList().IndexOf(current);
                // If the current surface is no longer listed, the dropdown falls back to the first
                // entry and the legend is rebound to that surface.
                if (currentIndex == -1)
                {
                    _dropdownTmp.value = 0;
                    // Re-added here because this path returns before the end of the method.
                    _dropdownTmp.onValueChanged.AddListener(OnDropdownValueChanged);
                    Init(_dropdownSurfaceIds[0]);
                    return;
                }

                _dropdownTmp.value = currentIndex;
            }

            if (_dropdownTmp.options.Count > 0)
            {
                noSurfacesText.gameObject.SetActive(false);

                // Redraws only after some surface has been bound.
                if (_surfaceId != Guid.Empty) UpdateColorBar();
            }
            else
            {
                // With no enabled surfaces the legend bars are destroyed and the placeholder text
                // shown.
                noSurfacesText.gameObject.SetActive(true);

                // clear gradient legend
                foreach (Transform child in surfaceLegendTransform.transform)
                {
                    Destroy(child.gameObject);
                }
            }

            _dropdownTmp.onValueChanged.AddListener(OnDropdownValueChanged);
        }

        private void OnDropdownValueChanged(int index)
        {
            // The index maps through _dropdownSurfaceIds, which follows option order.
            Init(_dropdownSurfaceIds[index]);

        }

        private void UpdateGradient(int index)
        {
            gradientIndex = index;
            UpdateColorBar();
        }

        private void ColorsRangeChanged(int newColorSection, Vector2 newMinMaxDepth)
        {
            colorsSections = newColorSection;
            minMaxDepth = newMinMaxDepth;
            UpdateColorBar();
        }

        /// <summary>
        /// Example: range (1003.4, 1987.2) with step 100 rounds to 1000..2000, giving 10 bars in
        /// solid mode. With step 50 it would need 20 bars, which is over ten. The step then becomes
        /// ceil(1000 / 10) = 100 and the legend switches to gradient segments.
        /// </summary>
        private void UpdateColorBar()
        {
            // The surface data's actual extremes; these differ from minMaxDepth, the user-chosen
            // range.
            float depthRangeMin = surfaceObject2D.SurfaceClient.SurfaceCoordinateUtilities.MinValueDepth;
            float depthRangeMax = surfaceObject2D.SurfaceClient.SurfaceCoordinateUtilities.MaxValueDepth;

            // delete color legend 
            foreach (Transform child in surfaceLegendTransform.transform)
            {
                Destroy(child.gameObject);
            }

            // Round is for cleaner range values
            int minDepth = RoundDown(Mathf.FloorToInt(minMaxDepth.x), colorsSections);
            int maxDepth = RoundUp(Mathf.CeilToInt(minMaxDepth.y), colorsSections);
            float sizeOfSection = maxDepth - minDepth;
            int amountOfLegendBars = Mathf.CeilToInt(sizeOfSection / colorsSections); // original color section size
            var newColorSections = colorsSections;
            var amountOfColorsExceeded = false;
            if (amountOfLegendBars > 10)
            {
                newColorSections = Mathf.CeilToInt(sizeOfSection / 10); // Make the color sections so the amount of legend bars is never greater than 10
                amountOfColorsExceeded = true;
            }

            // Boundary values of the legend sections within the rounded range.
            List<int> ranges = surfaceObject2D.GenerateRangesForDepths(depthRangeMin, depthRangeMax, minDepth, maxDepth, newColorSections);
            List<string> legend = ranges.ConvertAll(x => x.ToString());
            int lowerBoundDepthFrom = Mathf.CeilToInt(depthRangeMin);
            // "Below" is prepended when the first boundary lies above the data minimum. "Above" is
            // appended when the last boundary lies below the data maximum.
            if (ranges[0] > lowerBoundDepthFrom)
            {
                legend.Insert(0, "Below");
            }
            int higherBoundDepthFrom = Mathf.FloorToInt(depthRangeMax);
            if (ranges[ranges.Count - 1] < higherBoundDepthFrom)
            {
                legend.Add("Above");
            }

            var gradientRange = new List<double>();
            var start = 0d;
            var end = 255d;
            // When the data extends past the rounded range, the surface's color bounds, scaled to
            // 0–255, replace the full 0–255 span. The 0 and 1 entries added further down then
            // cover the outer parts.
            if (Mathf.CeilToInt(depthRangeMin) < minDepth)
            {
                start = surfaceObject2D.color_lower_bound * 255;
            }
            if (Mathf.FloorToInt(depthRangeMax) > maxDepth)
            {
                end = surfaceObject2D.color_upper_bound * 255;
            }

            // One position per section; gradient mode adds one, because each segment needs an
            // upper end too.
            var legendRange = ranges.Count - 1;
            if (amountOfColorsExceeded)
            {
                legendRange += 1;
            }

            for (int j = 0; j < legendRange; j++)
            {
                double normalizedValue;
                if (legendRange == 1)
                {
                    normalizedValue = 255d / 2;
                }
                else
                {
                    // Evenly spaced positions. Example: start 0, end 255 and 4 positions give 0,
                    // 85, 170, 255, which become 0, 1/3, 2/3, 1 after dividing by 255. A single
                    // position sits at 0.5.
                    normalizedValue = start + j * ((end - start) / (legendRange - 1));
                }

                gradientRange.Add(normalizedValue / 255);
            }

            // Extra end positions for the depths outside the rounded range.
            if (Mathf.CeilToInt(depthRangeMin) < minDepth)
            {
                gradientRange.Insert(0, 0);
            }
            if (Mathf.FloorToInt(depthRangeMax) > maxDepth)
            {
                gradientRange.Add(1);
            }




            // Each bar is inserted as the first child, so bars end up in reverse order of
            // creation, with the highest value first.
            for (int i = 0; i < gradientRange.Count; i++)
            {
                GameObject colorSectionGO = Instantiate(imagePrefab, surfaceLegendTransform.transform);
                colorSectionGO.transform.SetAsFirstSibling();
                string additionalUnit = unit;
                if (amountOfColorsExceeded)
                {
                    // Child 0 holds the lower label, child 1 the generated value text and child 2
                    // the upper label, which is shown only on the final bar.
                    colorSectionGO.transform.GetChild(1).gameObject.SetActive(false); // Disable generated value text
                    colorSectionGO.GetComponent<GradientBarGenerator>().gradient = surfaceLegendTransform.GetComponent<SurfaceGradients>().gradient[gradientIndex];
                    colorSectionGO.GetComponent<GradientBarGenerator>().lowerValue = (float)gradientRange[i];
                    // Each segment spans from its own position to the next one; the last one ends
                    // at 1.
                    colorSectionGO.GetComponent<GradientBarGenerator>().upperValue = i == gradientRange.Count - 1 ? 1 : (float)gradientRange[i + 1];
                    colorSectionGO.GetComponent<GradientBarGenerator>().enabled = true;
                    // The loop stops here, one before the end. The last position serves only as
                    // the upper end of the previous segment and as the label index for legend[i +
                    // 1].
                    if (i == gradientRange.Count - 2) // Last range color, has value to the next range (Max value)
                    {
                        colorSectionGO.transform.GetChild(0).gameObject.GetComponent<TMP_Text>().text = legend[i] + additionalUnit;
                        colorSectionGO.transform.GetChild(2).gameObject.SetActive(true);
                        // "Below" and "Above" are shown without the unit suffix.
                        if (legend[i + 1].Equals("Above"))
                        {
                            additionalUnit = "";
                        }
                        colorSectionGO.transform.GetChild(2).gameObject.GetComponent<TMP_Text>().text = legend[i + 1] + additionalUnit;
                        break;
                    }
                    else if (i == 0)
                    {
                        if (legend[i].Equals("Below"))
                        {
                            additionalUnit = "";
                        }
                        colorSectionGO.transform.GetChild(0).gameObject.GetComponent<TMP_Text>().text = legend[i] + additionalUnit;
                    }
                    else
                    {
                        colorSectionGO.transform.GetChild(0).gameObject.GetComponent<TMP_Text>().text = legend[i] + additionalUnit;
                    }
                }
                else
                {
                    // Colours are read from gradientRange at the label index, as in gradient mode.
                    var startPos = i;
                    var normalizedPos = (float)gradientRange[startPos];
                    colorSectionGO.GetComponent<Image>().color = surfaceLegendTransform.GetComponent<SurfaceGradients>().gradient[gradientIndex].Evaluate(normalizedPos);
                    // The last bar shows both legend[i] and legend[i + 1], so legend needs one
                    // more entry than there are bars.
                    if (i == gradientRange.Count - 1) // Last range color, has value to the next range (Max value)
                    {
                        colorSectionGO.transform.GetChild(0).gameObject.GetComponent<TMP_Text>().text = legend[i] + additionalUnit;
                        colorSectionGO.transform.GetChild(2).gameObject.SetActive(true);
                        if (legend[i + 1].Equals("Above"))
                        {
                            additionalUnit = "";
                        }
                        colorSectionGO.transform.GetChild(2).gameObject.GetComponent<TMP_Text>().text = legend[i + 1] + additionalUnit;
                        break;
                    }
                    else if (i == 0)
                    {
                        if (legend[i].Equals("Below"))
                        {
                            additionalUnit = "";
                        }
                        colorSectionGO.transform.GetChild(0).gameObject.GetComponent<TMP_Text>().text = legend[i] + additionalUnit;
                    }
                    else
                    {
                        colorSectionGO.transform.GetChild(0).gameObject.GetComponent<TMP_Text>().text = legend[i] + additionalUnit;
                    }
                }
            }
        }


        #endregion

        #region - Surface Manager callbacks

        private void Refresh(Guid[] surfacesGuids)
        {
            // Detaches itself so it acts only once, binding to the first surface in the update.
            if (_dropdownTmp.options.Count == 0) // If it has 0 options, it means it has been the first surface loaded
            {
                DataManagerFactory.GetSurfaceManager().OnSurfaceUpdated -= Refresh;
                Init(surfacesGuids[0]);
            }
        }

        #endregion

        #region - Widget Initialization

        // ==============================
        // Init and Setup
        // ==============================

        public override WidgetPrefs GetDefaultPrefs()
        {
            return new WidgetPrefs(true, false, Vector2.zero);
        }

        #endregion

        private int RoundDown(int value, int roundTo)
        {
            // Floors to a multiple of roundTo, e.g. RoundDown(-1234, 100) = -1300 and
            // RoundDown(1234, 100) = 1200.
            return (int)(Math.Floor((double)value / roundTo) * roundTo);
        }

        private int RoundUp(int value, int roundTo)
        {
            // Ceils to a multiple of roundTo, e.g. RoundUp(1234, 100) = 1300.
            return (int)(Math.Ceiling((double)value / roundTo) * roundTo);
        }

    }
}
