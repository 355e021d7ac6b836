using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.Surfaces;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using UnityEngine;

namespace Dorvorio.Surfaces
{
    /// <summary>
    /// A loaded surface as the map shows it: its client data and textures, its display settings
    /// (kept in the user's preferences) and its contour lines. Setting changes are passed on to
    /// the legend and to the surface's map object.
    /// </summary>
    public class SurfaceObject2D
    {
        private SurfaceHeightMap _heightMap;

        public SurfaceClient SurfaceClient { get; private set; }
        public GeologicalSurface GeologicalSurface { get; set; }
        public SurfacePopupUserSettingData SurfacePopupUserSettings { get; private set; }
        public SurfaceContours SurfaceContours { get; private set; }

        public Action<int> GradientIndexChanged;
        public Action<int, Vector2> OnColorsRangeChanged;

        /// <summary>
        /// The depth each colour band spans.
        /// </summary>
        public float AmountOfColors => SurfacePopupUserSettings.ColorSectionSize;

        /// <summary>
        /// Where the chosen depth range starts and ends within the surface's data range, 0..1.
        /// </summary>
        public float color_lower_bound { get; private set; }
        public float color_upper_bound { get; private set; } = 1f;

        /// <summary>
        /// Takes the settings saved for this surface, or the defaults for its depth range.
        /// </summary>
        public void Init(SurfaceClient surface)
        {
            SurfaceClient = surface;
            _heightMap = new SurfaceHeightMap(surface);
            var saved = ApplicationSettings.UserPreferences?.SurfaceSettingsCollection;
            SurfacePopupUserSettings = saved != null && saved.TryGetSurfacePopupUserSetting(surface.ContentId, out var setting)
                ? new SurfacePopupUserSettingData(setting)
                : new SurfacePopupUserSettingData(surface.ContentId, surface.SurfaceCoordinateUtilities);
            RefreshColorBounds();
        }

        public SurfaceHeightMap GetSurfaceHeightMapClass() => _heightMap;

        /// <summary>
        /// Applies and saves the settings, tells the legend, and asks the map object to redraw
        /// (and to fetch contours again when they were switched or their interval changed).
        /// </summary>
        public void UpdateSurfaceSettings(SurfacePopupUserSettingData settings)
        {
            var previous = SurfacePopupUserSettings;
            SurfacePopupUserSettings = new SurfacePopupUserSettingData(settings) { SurfaceContentId = SurfaceClient.ContentId };
            ApplicationSettings.UserPreferences?.SurfaceSettingsCollection?.SetSurfacePopupUserSetting(SurfacePopupUserSettings);
            RefreshColorBounds();

            var current = SurfacePopupUserSettings;
            if (previous.SelectedGradient != current.SelectedGradient)
                GradientIndexChanged?.Invoke(current.SelectedGradient);
            OnColorsRangeChanged?.Invoke(current.ColorSectionSize, new Vector2(current.DepthRangeMinValue, current.DepthRangeMaxValue));

            if (GeologicalSurface == null) return;
            if (previous.ContoursToggle != current.ContoursToggle || previous.ContoursIntervalRange != current.ContoursIntervalRange)
                GeologicalSurface.GenerateContours?.Invoke(current.ContoursToggle, null, GeologicalSurface);
            GeologicalSurface.OnSurfacesSettingsChange?.Invoke();
        }

        /// <summary>
        /// The band edges from minDepth to maxDepth, one band per sectionSize; the last band ends
        /// at maxDepth. E.g. 1000..1250 by 100 gives 1000, 1100, 1200, 1250.
        /// </summary>
        public List<int> GenerateRangesForDepths(float dataMin, float dataMax, int minDepth, int maxDepth, int sectionSize)
        {
            var ranges = new List<int>();
            if (sectionSize > 0)
            {
                for (var depth = minDepth; depth < maxDepth; depth += sectionSize)
                    ranges.Add(depth);
            }
            else
            {
                ranges.Add(minDepth);
            }
            ranges.Add(maxDepth);
            return ranges;
        }

        /// <summary>
        /// Draws the contours whose depth falls on the interval as lines under the container,
        /// replacing the contours kept before.
        /// </summary>
        public void GenerateLines(GameObject container, SurfaceContours contours, int interval)
        {
            SurfaceContours = contours;
            foreach (var contour in contours.Contours.Where(c => interval <= 0 || Mathf.Approximately(c.Value % interval, 0f)))
            {
                var line = new GameObject($"Contour {contour.Value}").AddComponent<LineRenderer>();
                line.transform.SetParent(container.transform, false);
                line.useWorldSpace = false;
                line.SetPoints(contour.Positions.ToArray());
            }
        }

        private void RefreshColorBounds()
        {
            var utilities = SurfaceClient.SurfaceCoordinateUtilities;
            if (utilities == null || utilities.MaxValueDepth <= utilities.MinValueDepth) return;

            var dataRange = new FloatRange(utilities.MinValueDepth, utilities.MaxValueDepth);
            color_lower_bound = Mathf.Clamp01((SurfacePopupUserSettings.DepthRangeMinValue - dataRange.From) / dataRange.Range());
            color_upper_bound = Mathf.Clamp01((SurfacePopupUserSettings.DepthRangeMaxValue - dataRange.From) / dataRange.Range());
        }
    }
}
