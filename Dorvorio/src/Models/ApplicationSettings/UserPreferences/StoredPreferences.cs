/*
 * Saves user preferences to value storage and loads them back by turning the live IUserPreferences
 * into a flat, Json.NET-friendly PreferencesJson snapshot and rebuilding a UserPreferencesObject
 * from it. The storage and the name "Preferences" go to the StoredObjectReference base, and this
 * class supplies the snapshot through ToJson. Nested settings convert through their own Json
 * types. Enums and map setups are stored as strings and parsed back with fallbacks, and a missing
 * navigation, layout, filter or well view block is replaced by a default, so partial saved data
 * still loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Filters;
using Dorvorio.Core.Util;
using Dorvorio.IO.Serialization;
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
	/// Binds IUserPreferences to its PreferencesJson snapshot under the name "Preferences" in the
	/// given value storage.
	/// </summary>
	public class StoredPreferences: StoredObjectReference<IUserPreferences, StoredPreferences.PreferencesJson>
	{
		public StoredPreferences(IValueStorage values) : base(values, "Preferences")
		{
			
		}

		/// <summary>
		/// Builds the snapshot; all field copying happens in the PreferencesJson constructor.
		/// </summary>
		protected override PreferencesJson ToJson(IUserPreferences value)
		{
			return new PreferencesJson(value);
		}

		/// <summary>
		/// Plain public fields are what gets serialized; each one mirrors an IUserPreferences
		/// member, sometimes in a different shape (string, int or inverted bool).
		/// </summary>
		public class PreferencesJson: ISerializable<IUserPreferences>
		{
			
			public NavigationPropertiesJson Navigation;
			public FilterSettingsJson FilterSettings;
			public UiLayoutSettingsJson UiLayoutSettings;
			public MainPanelsIndividualLayoutSettingsJson MainPanelsIndividualLayoutSettings;
			public MainLayerSettingsJson[] LayerSettings;
			public List<ColorMappingCloudUserSetting> ColorMappingUserSettings;
			public SurfaceSettingsCollection SurfaceSettingsCollection;
			public List<Guid> DataSourceModalStarredItems; 
			public bool HideDataSourcesOnStartup;
			public int Theme;
			public float FontSize;
			public bool DisplayMapRulerFrame;
			public string MapRulerFrameFormatting;
			public string MapStyle2d;
			public string MapSetupGlobe;
			public bool RetinaOff;
			public bool Compression;
			public bool MipMap;
			public int InspectorSortTypeIndex;
			public int MapRulerUnit;
			public int RulerTheme;
			public bool ScreenshotIncludeWatermark;
			public bool ScreenshotIncludeRulerFrame;
			public string ScreenshotName;
			public string ScreenshotExportPath;
			public bool InspectorShowDisabled;
			public bool HighlightFadeMapObjects;
			public WellViewPreferencesJson WellViewPrefs;
			public float CanvasScale;
			public int NorthArrowStyle;
			public ImageJson LogoWidgetImage;
			public int LogoWidgetSize;

			/// <summary>
			/// Json.NET creates the object through this public parameterless constructor and then
			/// fills the fields, so a field missing from the saved data keeps its type default.
			/// </summary>
			public PreferencesJson()
			{
				
			}
			public PreferencesJson(IUserPreferences source)
			{
				Navigation = new NavigationPropertiesJson(source.Navigation);
				FilterSettings = new FilterSettingsJson(source.FilterSettings);
				UiLayoutSettings = new UiLayoutSettingsJson(source.UiLayoutSettings);
				MainPanelsIndividualLayoutSettings = new MainPanelsIndividualLayoutSettingsJson(source.MainPanelsIndividualLayoutSettings);
				// A null source array stays null here rather than becoming empty, and ToNiceObject
				// passes null back the same way.
				LayerSettings = source.LayerSettings?.Select(l => new MainLayerSettingsJson(l))?.ToArray();
				// ToList makes a new list, so later edits to the live watchable list do not change
				// this snapshot.
				ColorMappingUserSettings = source.ColorMappingCloudUserSettings.ToList();
				SurfaceSettingsCollection = source.SurfaceSettingsCollection;
				HideDataSourcesOnStartup = source.HideDataSourcesOnStartup;
				DataSourceModalStarredItems = source.DataSourceModalStarredItems.ToList();
				Theme = source.Theme;
				FontSize = source.FontSize;
				DisplayMapRulerFrame = source.DisplayMapRulerFrame;
				// Enum and setup values go out as text; ToNiceObject parses them back with
				// defaults.
				MapRulerFrameFormatting = source.MapRulerFrameFormatting.ToString();
				MapStyle2d = source.MapSetup2d.ToString();
				MapSetupGlobe = source.MapSetupGlobe.ToString();
				// Stored inverted so that a saved file without this field (false by default) loads
				// with Retina on.
				RetinaOff = !source.Retina;
				Compression = source.Compression;
				MipMap = source.MipMap;
				InspectorSortTypeIndex = source.InspectorSortTypeIndex;
				HighlightFadeMapObjects = source.HighlightFadeMapObjects;
				MapRulerUnit = source.MapRulerUnit;
				ScreenshotIncludeWatermark = source.ScreenshotIncludeWatermark;
				ScreenshotIncludeRulerFrame = source.ScreenshotIncludeRulerFrame;
				ScreenshotName = source.ScreenshotName;
				ScreenshotExportPath = source.ScreenshotExportPath;
				RulerTheme = source.RulerTheme;
				WellViewPrefs = new WellViewPreferencesJson(source.WellViewPrefs);
				CanvasScale = source.CanvasScale;
				NorthArrowStyle = source.NorthArrowStyle;
				LogoWidgetImage = new ImageJson(source.LogoWidgetImage);
				// The Size enum is kept as its integer value and cast back on load.
				LogoWidgetSize = (int)source.LogoWidgetSize;

			}

			/// <summary>
			/// Rebuilds a UserPreferencesObject from the fields, substituting defaults wherever a
			/// nested block is null or fails to convert.
			/// </summary>
			public IUserPreferences ToNiceObject()
			{
				var nav = Navigation?.ToNiceObject();
				var layout = UiLayoutSettings?.ToNiceObject();
				
				// Navigation and layout are checked apart from the initializer so that each
				// fallback can be logged.
				if (nav == null)
				{
					nav = NavigationProperties.Default;
					Debug.Log("Preferences.navigation failed or is null. Setting default");
				}

				if (layout == null)
				{
					layout = Dorvorio.Pres.MonoBehaviours.UI.Dockables.UiLayoutSettings.Default;
					Debug.Log("Preferences.uiLayoutSettings failed or is null. Setting default"); 
				}

				// Other fallbacks happen inline: a null FilterSettings becomes a new
				// FilterSettings, a null MapRulerFrameFormatting is read as "DD", and a null
				// WellViewPrefs becomes WellViewPreferences.Default, while LayerSettings,
				// MainPanelsIndividualLayoutSettings and LogoWidgetImage may stay null.
				var preferencesResult = new UserPreferencesObject()
				{
					Navigation = nav,
					FilterSettings = FilterSettings?.ToNiceObject() ?? new FilterSettings(),
					UiLayoutSettings = layout,
					MainPanelsIndividualLayoutSettings = MainPanelsIndividualLayoutSettings?.ToNiceObject(),
					LayerSettings = LayerSettings?.Select(l => l.ToNiceObject()).ToArray(),
					ColorMappingCloudUserSettings = new WatchableList<ColorMappingCloudUserSetting>(ColorMappingUserSettings),
					SurfaceSettingsCollection = SurfaceSettingsCollection,
					HideDataSourcesOnStartup = HideDataSourcesOnStartup,
					DataSourceModalStarredItems =  new WatchableList<Guid>(DataSourceModalStarredItems),
					Theme = Theme,
					FontSize = FontSize,
					DisplayMapRulerFrame = DisplayMapRulerFrame,
					MapRulerFrameFormatting = (MapRulerFrameFormatting ?? "DD").ParseEnum(CoordinateFormatting.DD),
					MapSetup2d = MapStyle2d.TryParse(),
					MapSetupGlobe = MapSetupGlobe.TryParse(),
					Retina = !RetinaOff,
					Compression = Compression,
					MipMap = MipMap,
					InspectorSortTypeIndex = InspectorSortTypeIndex,
					InspectorShowDisabled = InspectorShowDisabled,
					HighlightFadeMapObjects = HighlightFadeMapObjects,
					MapRulerUnit = MapRulerUnit,
					RulerTheme = RulerTheme,
					ScreenshotIncludeWatermark = ScreenshotIncludeWatermark,
					ScreenshotIncludeRulerFrame = ScreenshotIncludeRulerFrame,
					ScreenshotName = ScreenshotName,
					ScreenshotExportPath = ScreenshotExportPath,
					WellViewPrefs = WellViewPrefs?.ToNiceObject() ?? WellViewPreferences.Default,
					CanvasScale = CanvasScale,
					NorthArrowStyle = NorthArrowStyle,
					LogoWidgetImage = LogoWidgetImage?.ToNiceObject(),
					LogoWidgetSize = (Size)LogoWidgetSize
				};

				return preferencesResult;
			}
		}
	}
}
