/*
 * Holds the live, in-memory form of user preferences as a mutable property bag that
 * PreferencesJson.ToNiceObject fills and the PreferencesJson constructor reads. ApplicationState
 * is a separate struct whose state lives only in private properties marked for Json.NET.
 */
using System;
using Dorvorio.Core.Filters;
using Dorvorio.IO.ValueStorage;
using Dorvorio.Models.ApplicationSettings.Layout;
using Dorvorio.Models.ApplicationSettings.Navigation;
using Dorvorio.Models.ApplicationSettings.WellView;
using Dorvorio.Models.Colors;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Models.Filters;
using Dorvorio.Models.Media;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MonoBehaviours.Map;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Newtonsoft.Json;
using UnityEngine;
using Size = Dorvorio.Core.Util.Size;

namespace Dorvorio.Models.ApplicationSettings.UserPreferences
{
    /// <summary>
    /// No logic of its own: each property is a plain auto-property, and any defaults come from
    /// whoever builds the object.
    /// </summary>
    public class UserPreferencesObject: IUserPreferences
    {
	    public NavigationProperties Navigation { get; set; }
	    public FilterSettings FilterSettings { get; set; }
	    public UiLayoutSettings UiLayoutSettings { set; get; }
	    public IMainPanelsIndividualLayoutSettings MainPanelsIndividualLayoutSettings { get; set; }
	    public IMainLayerSettings[] LayerSettings { get; set; }
	    public WatchableList<ColorMappingCloudUserSetting> ColorMappingCloudUserSettings { get; set; }
	    public SurfaceSettingsCollection SurfaceSettingsCollection { get; set; }
	    public bool HideDataSourcesOnStartup { get; set; }
	    public WatchableList<Guid> DataSourceModalStarredItems { get; set; }
	    public int Theme { get; set; }
	    public float FontSize { get; set; }
	    public bool DisplayMapRulerFrame { get; set; }
	    /// <summary>
	    /// Persisted as its enum name; a null name loads as DD.
	    /// </summary>
	    public CoordinateFormatting MapRulerFrameFormatting { get; set; }
	    /// <summary>
	    /// Kept as a Guid here but stored as a string in PreferencesJson.
	    /// </summary>
	    public Guid MapSetup2d { get; set; }
	    public Guid MapSetupGlobe { get; set; }
	    /// <summary>
	    /// Saved inverted as RetinaOff, so true is the value a file without that field loads with.
	    /// </summary>
	    public bool Retina { get; set; }
	    public bool Compression { get; set; }
	    public bool MipMap { get; set; }
	    public int InspectorSortTypeIndex { get; set; }
	    public int RulerTheme { get; set; }
	    public int MapRulerUnit { get; set; }
	    public bool ScreenshotIncludeWatermark { get; set; }
	    public bool ScreenshotIncludeRulerFrame { get; set; }
	    public string ScreenshotName { get; set; }
	    public string ScreenshotExportPath { get; set; }
	    public bool InspectorShowDisabled { get; set; }
	    public bool HighlightFadeMapObjects { get; set; }
	    public WellViewPreferences WellViewPrefs { get; set; }
	    public float CanvasScale { get; set; }
	    public int NorthArrowStyle { get; set; }
	    /// <summary>
	    /// Holds a Unity texture at runtime; it is saved through ImageJson.
	    /// </summary>
	    public Texture2D LogoWidgetImage { get; set; }
	    /// <summary>
	    /// Saved as its integer value.
	    /// </summary>
	    public Size LogoWidgetSize { get; set; }
    }
    
    
    /// <summary>
    /// Every member is private, so its values can be reached only through Json.NET, which reads and
    /// writes them because of the JsonProperty attributes.
    /// </summary>
    public struct ApplicationState
    {
	    [JsonProperty] private NavigationProperties NavigationSettings { get; set; }
	    [JsonProperty] private string[] LayerSettingIds { get; set; }
	    /// <summary>
	    /// Keys are Id values and values are the ISubLayerSettings interface, so deserializing them
	    /// depends on how the serializer is set up for those types.
	    /// </summary>
	    [JsonProperty] private System.Collections.Generic.Dictionary<Id, ISubLayerSettings> LayerSettings { get; set; }
	    [JsonProperty] private FilterSettings FilterSettings { get; set; }
    }
}
