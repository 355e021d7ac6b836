/*
 * Read-only view of everything kept about a user: navigation, filters, panel layout, layer and
 * colour settings, rendering switches, map ruler, screenshot, logo and well view options. Every
 * member is get-only here, so code that holds only this interface cannot change a preference
 * through it.
 */
using System;
using Dorvorio.Core.Filters;
using Dorvorio.Models.ApplicationSettings.WellView;
using Dorvorio.Models.Colors;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using UnityEngine;
using Size = Dorvorio.Core.Util.Size;

namespace Dorvorio.Models.ApplicationSettings.UserPreferences
{
    /// <summary>
    /// The user's preferences as they are stored and restored.
    /// </summary>
    public interface IUserPreferences
    {
        NavigationProperties Navigation { get; }
        FilterSettings FilterSettings { get; }
        UiLayoutSettings UiLayoutSettings { get; }
        IMainPanelsIndividualLayoutSettings MainPanelsIndividualLayoutSettings { get; }
        IMainLayerSettings[] LayerSettings { get; }
        WatchableList<ColorMappingCloudUserSetting> ColorMappingCloudUserSettings { get; }
        SurfaceSettingsCollection SurfaceSettingsCollection { get; }
        bool HideDataSourcesOnStartup { get; }
        WatchableList<Guid> DataSourceModalStarredItems { get; }
        /// <summary>
        /// Theme, InspectorSortTypeIndex, MapRulerUnit, RulerTheme and NorthArrowStyle are plain
        /// ints, so what each number means is decided by the code that reads it.
        /// </summary>
        int Theme { get; }
        float FontSize { get; }
        bool DisplayMapRulerFrame { get; }
        CoordinateFormatting MapRulerFrameFormatting { get; }
        Guid MapSetup2d { get; }
        Guid MapSetupGlobe { get; }
        bool Retina { get; }
        bool Compression { get; }
        bool MipMap { get; }
        int InspectorSortTypeIndex { get; }
        bool HighlightFadeMapObjects { get; }
        int MapRulerUnit { get; }
        int RulerTheme { get; }
        bool ScreenshotIncludeWatermark { get; }
        bool ScreenshotIncludeRulerFrame { get; }
        string ScreenshotName { get; }
        string ScreenshotExportPath { get; }
        WellViewPreferences WellViewPrefs { get; }
        float CanvasScale { get; }
        int NorthArrowStyle { get; }
        Texture2D LogoWidgetImage { get; }
        /// <summary>
        /// Size is the Dorvorio.Core.Util type brought in by the alias above, not any other type of
        /// that name.
        /// </summary>
        Size LogoWidgetSize { get; }
    }
}
