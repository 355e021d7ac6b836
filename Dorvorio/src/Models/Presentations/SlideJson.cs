/*
 * Converts a Slide to a flat JSON record and back. Optional parts are guarded two ways: AuditInfo,
 * Thumbnail and LayerSettings by a null check, and navigation, filters and UI layout by the
 * HasNavigationMeta, HasFiltersMeta and HasUiLayoutMeta flags. SurfaceSettings and WidgetLayout
 * pass through unchanged. The graphics overlay is flattened into two fields and rebuilt into a new
 * SlideGraphicsOverlay on the way back.
 */
using System;
using Dorvorio.IO.Serialization;
using Dorvorio.Models.ApplicationSettings.Layout;
using Dorvorio.Models.ApplicationSettings.Navigation;
using Dorvorio.Models.Filters;
using Dorvorio.Models.Media;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MonoBehaviours.UI.Modals;
using Dorvorio.Pres.Presentations;
using Dorvorio.Pres.Surfaces;
using Dorvorio.Shared.Models.Generic.AuditInfo;

namespace Dorvorio.Models.Presentations
{
    using AuditInfo = Dorvorio.Shared.Models.Generic.AuditInfo.AuditInfo;

    /// <summary>
    /// JSON form of a slide. Settings the slide does not hold are stored as null and read back as
    /// not set.
    /// </summary>
    public class SlideJson : ISerializable<Slide>
    {
        public string Name;
        /// <summary>
        /// Written from slide.Number and read back into State.SlideNumber.
        /// </summary>
        public int Number;
        public float EnterSpeed;
        /// <summary>
        /// Stored as the DTO; ToNiceObject turns it back into the AuditInfo model type named by the
        /// alias above.
        /// </summary>
        public AuditInfoDto AuditInfo;
        public ImageJson Thumbnail;
        public NavigationPropertiesJson NavigationProperties;
        public LayerStatesDto LayerSettings;
        public FilterSettingsJson FilterSettings;
        public SurfaceSettingsPresentation SurfaceSettings;
        public UiLayoutSettingsJson UiLayoutSettings;
        public WidgetLayout WidgetLayout;
        /// <summary>
        /// The overlay's two fields are stored flat rather than as a nested object.
        /// </summary>
        public Guid BackgroundImageReferenceId;
        public ImageFitSetting BackgroundImageFit;

        public SlideJson()
        {
        }

        /// <summary>
        /// slide and its GraphicsOverlay must not be null; the overlay is read without a check.
        /// </summary>
        public SlideJson(Slide slide)
        {
            Name = slide.Name;
            Number = slide.Number;
            EnterSpeed = slide.EnterSpeed;
            AuditInfo = slide.AuditInfo != null ? new AuditInfoDto(slide.AuditInfo) : null;
            Thumbnail = slide.Thumbnail != null ? new ImageJson(slide.Thumbnail) : null;
            // A slide without navigation meta stores null here even if its NavigationProperties
            // holds a value, so that value is not saved.
            NavigationProperties = slide.HasNavigationMeta ? new NavigationPropertiesJson(slide.NavigationProperties) : null;
            LayerSettings = slide.LayerSettings != null ? new LayerStatesDto(slide.LayerSettings) : null;
            FilterSettings = slide.HasFiltersMeta ? new FilterSettingsJson(slide.FilterSettings) : null;
            SurfaceSettings = slide.SurfaceSettings;
            UiLayoutSettings = slide.HasUiLayoutMeta ? new UiLayoutSettingsJson(slide.UiLayoutSettings) : null;
            WidgetLayout = slide.UiWidgetsSettings;
            BackgroundImageReferenceId = slide.GraphicsOverlay.BackgroundImageReferenceId;
            BackgroundImageFit = slide.GraphicsOverlay.BackgroundImageFit;
        }

        public Slide ToNiceObject()
        {
            // Missing parts come back as null, except FilterSettings, which becomes its default
            // value; the overlay is always recreated, even when both background fields hold
            // defaults.
            return new Slide(new Slide.State
            {
                AuditInfo = AuditInfo != null ? new AuditInfo(AuditInfo) : null,
                Name = Name,
                Thumbnail = Thumbnail?.ToNiceObject(),
                SlideNumber = Number,
                NavigationProperties = NavigationProperties?.ToNiceObject(),
                EnterSpeed = EnterSpeed,
                LayerSettings = LayerSettings?.ToObject(),
                FilterSettings = FilterSettings?.ToNiceObject() ?? default,
                SurfaceSettings = SurfaceSettings,
                UiLayoutSettings = UiLayoutSettings?.ToNiceObject(),
                WidgetLayout = WidgetLayout,
                GraphicsOverlay = new SlideGraphicsOverlay(new SlideGraphicsOverlay.State
                {
                    BackgroundImageReferenceId = BackgroundImageReferenceId,
                    BackgroundImageFit = BackgroundImageFit
                })
            });
        }
    }
}
