/*
 * Holds the user's navigation, layout, map, ruler, theme and screenshot preferences, each backed
 * by a watchable, and writes the whole object back into the application settings after changes.
 * The constructor copies every value from the previously stored preferences, or sets defaults when
 * none exist. It then hooks the listed watchables, layer entries, surface settings and panel
 * layouts to SetDirty. SetDirty schedules Save through the input handler's timer under one fixed
 * id, and Save assigns this instance as the stored preferences once scene initialization has
 * finished. Per-content layer settings are kept as editable entries that EnsureLayerSetting adds
 * on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Filters;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util;
using Dorvorio.Core.Watchables;
using Dorvorio.Models.Colors;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Pres.Content;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Startup;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Models.ApplicationSettings.UserPreferences
{
    public class UserPreferences : IUserPreferences
    {
        #region serialized Variables

        private readonly Watchable<NavigationProperties> _wNavigation = new Watchable<NavigationProperties>();
        public NavigationProperties Navigation
        {
            get => _wNavigation.Value;
            set => _wNavigation.Value = value;
        }

        private readonly SWatchable<FilterSettings> _wFilterSettings = new SWatchable<FilterSettings>();
        public FilterSettings FilterSettings
        {
            get => _wFilterSettings.Value;
            set => _wFilterSettings.Value = value;
        }

        /// <summary>
        /// Starts as null; the constructor assigns either the stored layout or the default one.
        /// </summary>
        private readonly Watchable<UiLayoutSettings> _wUiLayoutSettings = new Watchable<UiLayoutSettings>(null);
        public UiLayoutSettings UiLayoutSettings
        {
            get => _wUiLayoutSettings.Value;
            // The Wellbore check applies only after scene initialization, so the constructor's
            // assignment is always accepted; a later assignment in that view returns before
            // storing and so raises no change.
            set
            {
                // Don't save mainLayout in Wellbore View.
                if (SceneInitBase.InitializationFinished &&
                    CameraManager.Instance.CurrentViewType.Value == ViewType.Wellbore)
                    return;

                _wUiLayoutSettings.Value = value;
            }
        }

        private readonly Watchable<IMainPanelsIndividualLayoutSettings> _wMainPanelsIndividualLayoutSettings = new Watchable<IMainPanelsIndividualLayoutSettings>(null);
        public IMainPanelsIndividualLayoutSettings MainPanelsIndividualLayoutSettings
        {
            get => _wMainPanelsIndividualLayoutSettings.Value;
            set => _wMainPanelsIndividualLayoutSettings.Value = value;
        }
        
        /// <summary>
        /// Holds one editable entry per content id; each entry's OnChanged calls SetDirty.
        /// </summary>
        private readonly List<EditableMainLayerSettings> _layerSettings = new List<EditableMainLayerSettings>();
        public IMainLayerSettings[] LayerSettings
        {
            get => _layerSettings.ToArray(_layerSettings.Count);
            // Assignments are discarded; entries are added only by the constructor and by
            // EnsureLayerSetting.
            set {}
        }

        
        private readonly BoolWatchable _wHideDataSourcesOnStartup = new BoolWatchable();
        public WatchableList<Guid> DataSourceModalStarredItems { get; } =
            new WatchableList<Guid>();
        private readonly IntWatchable _wTheme = new IntWatchable();
        private readonly FloatWatchable _wFontSize = new FloatWatchable();
        /// <summary>
        /// SetDirty is hooked only to the list and the collection present when the constructor
        /// runs, so an instance assigned later through these setters does not schedule saves.
        /// </summary>
        public WatchableList<ColorMappingCloudUserSetting> ColorMappingCloudUserSettings { get; set; }
        public SurfaceSettingsCollection SurfaceSettingsCollection { get; set; }

        private readonly BoolWatchable _wDisplayMapRulerFrame = new BoolWatchable();
        private readonly SWatchable<CoordinateFormatting> _wMapRulerFrameFormatting = new SWatchable<CoordinateFormatting>();

        private readonly SWatchable<Guid> _wMapSetup2d = new SWatchable<Guid>();
        private readonly SWatchable<Guid> _wMapSetupGlobe = new SWatchable<Guid>();
        private readonly BoolWatchable _wRetina = new BoolWatchable();
        private readonly BoolWatchable _wCompression = new BoolWatchable();
        private readonly BoolWatchable _wMipMap = new BoolWatchable();

        
        private readonly IntWatchable _wInspectorSortTypeIndex = new IntWatchable();
        
        public readonly BoolWatchable _wHighlightFadeMapObjects = new BoolWatchable();
        private readonly Watchable<WellView.WellViewPreferences> _wWellViewPrefs = new Watchable<WellView.WellViewPreferences>();

        private readonly FloatWatchable _CanvasScale = new FloatWatchable();
        private readonly IntWatchable _wNorthArrowStyle = new IntWatchable();
        
        private readonly Watchable<Texture2D> _wLogoWidgetImage = new Watchable<Texture2D>();
        private readonly SWatchable<Size> _wLogoWidgetSize = new SWatchable<Size>();

        private readonly IntWatchable _wMapRulerUnit = new IntWatchable();
        private readonly IntWatchable _wRulerTheme = new IntWatchable();

        private readonly BoolWatchable _wScreenshotIncludeWatermark = new BoolWatchable();
        private readonly BoolWatchable _wScreenshotIncludeRulerFrame = new BoolWatchable();
        private readonly StringWatchable _wScreenshotName = new StringWatchable();
        private readonly StringWatchable _wScreenshotExportPath = new StringWatchable();
        #endregion

        /// <summary>
        /// Save returns without writing while this is true; the constructor holds it for its whole
        /// run.
        /// </summary>
        private bool _pauseSaving;
        
        public UserPreferences()
        {
            _pauseSaving = true;
            
            // Null when nothing has been stored yet, which selects the defaults branch below.
            IUserPreferences prefs = Startup.ApplicationSettings.UserSettings.Preferences;
            bool prefsHasValue = prefs != null;
            
            if (prefsHasValue)
            {
                Navigation = prefs.Navigation;
                FilterSettings = prefs.FilterSettings;
                // Goes through the setter, so the Wellbore check runs if scene initialization had
                // already finished.
                UiLayoutSettings = prefs.UiLayoutSettings;
                // A missing stored collection is replaced with an empty one, so the hooks below
                // always have a target.
                ColorMappingCloudUserSettings = prefs.ColorMappingCloudUserSettings ?? new WatchableList<ColorMappingCloudUserSetting>();
                if (prefs.SurfaceSettingsCollection != null)
                {
                    SurfaceSettingsCollection = prefs.SurfaceSettingsCollection;
                }
                else
                    SurfaceSettingsCollection = new SurfaceSettingsCollection();
                
                
                if (prefs.LayerSettings != null)
                    foreach (var layerSetting in prefs.LayerSettings)
                    {
                        // Each stored setting is applied onto a fresh editable entry for the same
                        // content id before the entry is hooked and kept.
                        var editableSetting = new EditableMainLayerSettings(layerSetting.ContentId).ChangeTo(layerSetting);
                        editableSetting.OnChanged += SetDirty;
                        _layerSettings.Add(editableSetting);
                    }

                HideDataSourcesOnStartup = prefs.HideDataSourcesOnStartup;
                DataSourceModalStarredItems.AddRange(prefs.DataSourceModalStarredItems);
                Theme = prefs.Theme;
                FontSize = prefs.FontSize;
                DisplayMapRulerFrame = prefs.DisplayMapRulerFrame;
                MapRulerFrameFormatting = prefs.MapRulerFrameFormatting;
                MapSetup2d = prefs.MapSetup2d;
                MapSetupGlobe = prefs.MapSetupGlobe;
                Retina = prefs.Retina;
                Compression = prefs.Compression;
                MipMap = prefs.MipMap;
                InspectorSortTypeIndex = prefs.InspectorSortTypeIndex;
                HighlightFadeMapObjects = prefs.HighlightFadeMapObjects;
                MapRulerUnit = prefs.MapRulerUnit;
                RulerTheme = prefs.RulerTheme;
                ScreenshotIncludeWatermark = prefs.ScreenshotIncludeWatermark;
                ScreenshotIncludeRulerFrame = prefs.ScreenshotIncludeRulerFrame;
                ScreenshotName = prefs.ScreenshotName;
                ScreenshotExportPath = prefs.ScreenshotExportPath;
                CanvasScale = prefs.CanvasScale;
                NorthArrowStyle = prefs.NorthArrowStyle;
                LogoWidgetImage = prefs.LogoWidgetImage;
                LogoWidgetSize = prefs.LogoWidgetSize;

                // Deferred until the map manager is initialized, then applies the stored Retina,
                // Compression and MipMap flags; the defaults branch makes no such call.
                AppManagers.MapManager.CallOnInitialized(() =>
                    AppManagers.MapManager.Instance.SetQualitySettings(prefs.Retina, prefs.Compression, prefs.MipMap)
                );

            }
            else
            {
                // Only the values set in this branch change; every other watchable keeps the value
                // it was constructed with.
                UiLayoutSettings = UiLayoutSettings.Default;
                ColorMappingCloudUserSettings = new WatchableList<ColorMappingCloudUserSetting>();
                SurfaceSettingsCollection = new SurfaceSettingsCollection();
                
                Theme = 0;
                MapSetup2d = Guid.Empty;
                MapSetupGlobe = Guid.Empty;
                HideDataSourcesOnStartup = false;
                // The defaults are Retina on, canvas scale 0.5 and Guid.Empty for both map setups.
                Retina = true;
                CanvasScale = 0.5f;
            }

            // Restored or new, the surface settings collection schedules a save on each change.
            SurfaceSettingsCollection.OnSettingsChanged += SetDirty;

            // Restored when stored, otherwise a new default instance; this runs after both
            // branches.
            var wvp = prefs?.WellViewPrefs ?? new WellView.WellViewPreferences();
            WellViewPrefs = wvp;
            
            // The stored panel layouts are passed into a new MainPanelsIndividualLayoutSettings,
            // whose own OnValueChanged also calls SetDirty, in addition to the watchable that
            // holds it.
            var panelLayoutSettings = prefsHasValue ? 
                new MainPanelsIndividualLayoutSettings(prefs.MainPanelsIndividualLayoutSettings) : 
                new MainPanelsIndividualLayoutSettings();
            MainPanelsIndividualLayoutSettings = panelLayoutSettings;
            panelLayoutSettings.OnValueChanged += SetDirty;
            
            // Registered now but run once scene initialization completes. Each UI block layout
            // change, unless the UI manager is building a layout, requests the
            // "Dirty_UiLayoutSettings" timer with 5. When that timer fires, the current layout is
            // captured into UiLayoutSettings, which goes through the Wellbore check and, if
            // accepted, raises the change that calls SetDirty.
            SceneInitBase.CallOnInitialized(() =>
            {
                UiBlock.OnAnyLayoutChanges += () =>
                {
                    if (!AppManagers.UiManager.LayoutBuildingInProgress)
                        InputHandler.Instance.CallTimerId("Dirty_UiLayoutSettings", 5, () =>
                        {
                            UiLayoutSettings = UiLayoutSettings.Current;
                        });
                };
            });


            // Every watchable listed here marks the preferences dirty on change. A new watchable
            // must be added to this list, or its changes are only saved alongside some other
            // change. WellViewPrefs is not in it.
            foreach (IWatchable wWatchable in new IWatchable[]
            {
                _wNavigation,
                _wFilterSettings,
                _wUiLayoutSettings,
                _wMainPanelsIndividualLayoutSettings,
                _wHideDataSourcesOnStartup,
                DataSourceModalStarredItems,
                _wTheme,
                _wFontSize,
                ColorMappingCloudUserSettings,
                _wDisplayMapRulerFrame,
                _wMapRulerFrameFormatting,
                _wMapSetup2d,
                _wMapSetupGlobe,
                _wRetina, _wCompression, _wMipMap,
                _wInspectorSortTypeIndex,
                _wHighlightFadeMapObjects,
                _wMapRulerUnit,
                _wRulerTheme,
                _wScreenshotIncludeWatermark,
                _wScreenshotIncludeRulerFrame,
                _wScreenshotName,
                _wScreenshotExportPath,
                _CanvasScale,
                _wNorthArrowStyle,
                _wLogoWidgetImage,
                _wLogoWidgetSize,
            })
                wWatchable.OnValueChanged += SetDirty;
            
            // Saving is enabled again before this first Save. If scene initialization has not
            // finished, Save still writes nothing, and the next change is what stores the
            // preferences.
            _pauseSaving = false;
            Save();
        }

        /// <summary>
        /// Uses the stored logo image when it is set and is not the error texture. Otherwise it
        /// encodes the theme's UI logo texture to PNG and loads those bytes into a new texture, so
        /// a sprite is returned either way.
        /// </summary>
        public UnityEngine.Sprite LoadLogoWidget()
        {
            var teximg = LogoWidgetImage;
            if (teximg != null && !ImageUtils.IsErrorTexture(teximg))
                return teximg.GetSprite();
            
            teximg = ImageUtils.LoadTextureFromBytes(Startup.ApplicationSettings.Theme.UiStyle.Logo.texture.EncodeToPNG());
            
            return teximg.GetSprite();
        }

        
        /// <summary>
        /// Every hooked change funnels here; each request uses the id "userprefs-save" and the
        /// value 5, and Save runs when the input handler's timer fires.
        /// </summary>
        public void SetDirty()
        {
            InputHandler.Instance.CallTimerId("userprefs-save", 5, Save);
        }

        /// <summary>
        /// A skipped call is not retried; only the next SetDirty schedules another attempt.
        /// </summary>
        private void Save()
        {
            if (_pauseSaving || !SceneInitBase.InitializationFinished)
                return;

            Startup.ApplicationSettings.UserSettings.Preferences = this;
        }

        /// <summary>
        /// Looks up the entry by content id. When none exists, one is built from the layer
        /// manager's default settings for that content, hooked to SetDirty and added, and a save is
        /// scheduled. The layer name is refreshed on every call from the data source name, or from
        /// the content name when the data source or its name is null.
        /// </summary>
        public EditableMainLayerSettings EnsureLayerSetting(AbstractContent content)
        {
            IEditableDataSource ds = content.GetDataSource();
            EditableMainLayerSettings found =
                _layerSettings.FirstOrDefault(l => l.ContentId.Equals(content.ContentId));
            
            if (found == null)
            {
                found = new EditableMainLayerSettings(content.ContentId).ChangeTo(
                    AppManagers.Singleton<LayerManager>.Instance.DefaultLayerSettings.GetDefaultMainLayerSettings(content));
                found.OnChanged += SetDirty;
                _layerSettings.Add(found);
                SetDirty();
            }

            found.LayerName = ds?.Name ?? content.ContentName;

            return found;
        }

        /// <summary>
        /// These getters return the watchable itself and rely on its conversion to the value type.
        /// Every setter writes Value, which raises the change that the constructor hooked to
        /// SetDirty.
        /// </summary>
        public bool HideDataSourcesOnStartup
        {
            get => _wHideDataSourcesOnStartup;
            set => _wHideDataSourcesOnStartup.Value = value;
        }
        
        public int Theme
        {
            get => _wTheme;
            set => _wTheme.Value = value;
        }
        public float FontSize
        {
            get => _wFontSize;
            set => _wFontSize.Value = value;
        }

        public bool DisplayMapRulerFrame
        {
            get => _wDisplayMapRulerFrame;
            set => _wDisplayMapRulerFrame.Value = value;
        }

        public CoordinateFormatting MapRulerFrameFormatting
        {
            get => _wMapRulerFrameFormatting;
            set => _wMapRulerFrameFormatting.Value = value;
        }

        public Guid MapSetup2d
        {
            get => _wMapSetup2d;
            set => _wMapSetup2d.Value = value;
        }

        public Guid MapSetupGlobe
        {
            get => _wMapSetupGlobe;
            set => _wMapSetupGlobe.Value = value;
        }

        public bool Retina
        {
            get => _wRetina;
            set => _wRetina.Value = value;
        }
        public bool Compression
        {
            get => _wCompression;
            set => _wCompression.Value = value;
        }
        public bool MipMap
        {
            get => _wMipMap;
            set => _wMipMap.Value = value;
        }
        
        public int InspectorSortTypeIndex
        {
            get => _wInspectorSortTypeIndex.Value;
            set => _wInspectorSortTypeIndex.Value = value;
        }
        
        public bool HighlightFadeMapObjects
        {
            get => _wHighlightFadeMapObjects;
            set => _wHighlightFadeMapObjects.Value = value;
        }

        /// <summary>
        /// Its watchable is not in the constructor's hooked list, so setting this alone schedules
        /// no save.
        /// </summary>
        public WellView.WellViewPreferences WellViewPrefs
        {
            get => _wWellViewPrefs.Value;
            set => _wWellViewPrefs.Value = value;
        }

        /// <summary>
        /// Set to 0.5 when no preferences were stored.
        /// </summary>
        public float CanvasScale
        {
            get => _CanvasScale.Value;
            set => _CanvasScale.Value = value;
        }

        public int NorthArrowStyle
        {
            get => _wNorthArrowStyle;
            set => _wNorthArrowStyle.Value = value;
        }

        /// <summary>
        /// LoadLogoWidget falls back to the theme logo when this is null or is the error texture.
        /// </summary>
        public Texture2D LogoWidgetImage
        {
            get => _wLogoWidgetImage.Value;
            set => _wLogoWidgetImage.Value = value;
        }

        public Size LogoWidgetSize
        {
            get => _wLogoWidgetSize.Value; 
            set => _wLogoWidgetSize.Value = value;
        }

        public int MapRulerUnit
        {
            get => _wMapRulerUnit;
            set => _wMapRulerUnit.Value = value;
        }
        
        public int RulerTheme
        {
            get => _wRulerTheme;
            set => _wRulerTheme.Value = value;
        }
        
        public bool ScreenshotIncludeWatermark
        {
            get => _wScreenshotIncludeWatermark;
            set => _wScreenshotIncludeWatermark.Value = value;
        }
        
        public bool ScreenshotIncludeRulerFrame
        {
            get => _wScreenshotIncludeRulerFrame;
            set => _wScreenshotIncludeRulerFrame.Value = value;
        }
        
        public string ScreenshotName
        {
            get => _wScreenshotName;
            set => _wScreenshotName.Value = value;
        }
        
        public string ScreenshotExportPath
        {
            get => _wScreenshotExportPath;
            set => _wScreenshotExportPath.Value = value;
        }
    }
}
