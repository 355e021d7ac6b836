using System;
using Dorvorio.Shared.Models.Surfaces;

namespace Dorvorio.Pres.Surfaces
{
    /// <summary>
    /// How one surface is shown, as the surface settings popup sets it and as it is saved with the
    /// user's preferences and with presentation slides: colour gradient, the depth range the
    /// colours span, the depth per colour band, and contour lines at an interval.
    /// </summary>
    [Serializable]
    public class SurfacePopupUserSettingData
    {
        public Guid SurfaceContentId { get; set; }
        public int SelectedGradient { get; set; }
        public float DepthRangeMinValue { get; set; }
        public float DepthRangeMaxValue { get; set; }
        public int ColorSectionSize { get; set; }
        public bool HillshadeToggle { get; set; }
        public bool ContoursToggle { get; set; }
        public int ContoursIntervalRange { get; set; }

        public SurfacePopupUserSettingData()
        {
        }

        /// <summary>
        /// Defaults for a surface: its whole depth range in ten bands, hillshade on, contours off
        /// at an interval of one band.
        /// </summary>
        public SurfacePopupUserSettingData(Guid surfaceContentId, SurfaceCoordinateUtilities utilities)
        {
            SurfaceContentId = surfaceContentId;
            DepthRangeMinValue = utilities?.MinValueDepth ?? 0f;
            DepthRangeMaxValue = utilities?.MaxValueDepth ?? 0f;
            ColorSectionSize = Math.Max(1, (int)Math.Ceiling((DepthRangeMaxValue - DepthRangeMinValue) / 10f));
            HillshadeToggle = true;
            ContoursIntervalRange = ColorSectionSize;
        }

        public SurfacePopupUserSettingData(SurfacePopupUserSettingData other)
        {
            SurfaceContentId = other.SurfaceContentId;
            SelectedGradient = other.SelectedGradient;
            DepthRangeMinValue = other.DepthRangeMinValue;
            DepthRangeMaxValue = other.DepthRangeMaxValue;
            ColorSectionSize = other.ColorSectionSize;
            HillshadeToggle = other.HillshadeToggle;
            ContoursToggle = other.ContoursToggle;
            ContoursIntervalRange = other.ContoursIntervalRange;
        }
    }
}
