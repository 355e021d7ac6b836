/*
 * Owns the scene's three Mapbox maps (main 2D map, minimap and globe), initializes them with the
 * theme's styles, and marks the manager ready once all three have reported initialization. After
 * that it applies the user's stored map setups: it switches image sources, clears the Mapbox cache
 * and raises change events, and it does this again whenever the theme or the setup collection
 * changes. Camera changes drive UpdateMap, which derives the current lat/lon, UTM zone and zoom
 * from the map navigation handler. The remaining methods convert between geographic, Unity world,
 * globe and screen coordinates, mostly through the main map and a ground plane at y = 0.
 */
using System;
using System.Linq;
using Dorvorio.Assets.Pres.MonoBehaviours.Map;
using Dorvorio.Assets.Pres.MonoBehaviours.Map.Minimap;
using Dorvorio.IO;
using Dorvorio.IO.ApplicationSettings;
using Dorvorio.Pres.MonoBehaviours.Container;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.Navigation.NavigationHandlers;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using JetBrains.Annotations;
using Mapbox.Unity.Map;
using Mapbox.Unity.Utilities;
using Mapbox.Utils;
using UnityEngine;
using VectorExtensions = Dorvorio.Pres.Utils.VectorExtensions;

namespace Dorvorio.Core.Managers.AppManagers
{
    public class MapManager : AbstractManager
    {
        public static readonly float    MapWorldSize = 1920f;
        public static readonly FloatRange MapZoomRange = new FloatRange(1.1f, 20);

        #region Instance & Event System

        private float _reloadTimer;
        private IUserSettings _userSettings;
        private IUiStyle _uiStyle;
        private IMapStyle _mapStyle;
        
        /// <summary>
        /// Set only by the Activate*MapSetup(MapSetup) overloads, after the image sources are
        /// switched and the cache is cleared; the paired event then fires with the same setup.
        /// </summary>
        public MapSetup Active2dMapSetup;
        public Action<MapSetup> On2dMapSetupChanged;
        public MapSetup ActiveGlobeMapSetup;
        public Action<MapSetup> OnGlobeMapSetupChanged;
        
        /// <summary>
        /// Horizontal plane through the world origin with an upward normal;
        /// ScreenRayToWorldPosition intersects camera rays with it, so every screen pick lands at y
        /// = 0.
        /// </summary>
        private Plane _mapPlane;

        private static MapManager _instance;

        #endregion

        #region MonoBehaviour Fields

        public MainMap MainMap { get; private set; }
        public MiniMap MiniMap { get; private set; }
        public GlobeMap GlobeMap { get; private set; }

        public Vector2d CurrentLatLon { get; private set; }
        public int CurrentUtmZone { get; private set; }
        /// <summary>
        /// Falls back to 0 when MainMap has no Map yet.
        /// </summary>
        public float CurrentMapZoom => MainMap.Map?.Zoom ?? 0;

        #endregion

        #region Extended Fields

        public RectBounds WorldBounds { get; private set; }
        public Vector3 MapCenterAsUnityCoordinate { get; private set; }
        /// <summary>
        /// Resolved and cached in _instance through the base class's GetInstance.
        /// </summary>
        public static MapManager Instance => GetInstance(ref _instance);

        #endregion

        private MapNavigationHandler _mapNav;
        /// <summary>
        /// Resolved lazily from the camera manager on first use and then kept in _mapNav.
        /// </summary>
        private MapNavigationHandler MapNav => _mapNav ??= CameraManager.Instance.MapCamera;

        #region Static fields

        /// <summary>
        /// Static, so readiness is shared; it is set to true in FinishInitialization and never
        /// reset here, and CallOnInitialized uses it to choose between queuing and running at once.
        /// </summary>
        private static bool _isInitialized;
        private static event Action OnInitialized;

        #endregion

        /// <summary>
        /// Styles and user settings are read before InitMapboxMaps because the maps are initialized
        /// with them; ViewChanged is then called once directly so the map objects match the current
        /// view before any change event arrives.
        /// </summary>
        protected override void Init()
        {
            var theme = Startup.ApplicationSettings.Theme;
            _uiStyle = theme.UiStyle;
            _mapStyle = theme.MapStyle;
            _userSettings = Startup.ApplicationSettings.UserSettings;

            InitMapboxMaps();
            
            // CameraManager event.
            CameraManager.OnCameraChanged += UpdateMap;
            CameraManager.Instance.CurrentViewType.OnChanged += ViewChanged;
            ViewChanged(CameraManager.Instance.CurrentViewType);
            
            ToggleLoadingSprite(false);

            // Subscribed before RefreshCloudMapSetups, so a collection change raised by that
            // refresh also re-applies the stored setups.
            Startup.ApplicationSettings.OnMapSetupCollectionChanged += () => SetTheme(Startup.ApplicationSettings.Theme);
            Startup.ApplicationSettings.RefreshCloudMapSetups();
        }

        private void InitMapboxMaps()
        {
            MainMap = FindObjectOfType<MainMap>();
            MiniMap = FindObjectOfType<MiniMap>();
            GlobeMap = FindObjectOfType<GlobeMap>();

            _mapPlane = new Plane(Vector3.up, Vector3.zero);

            // Handlers are attached before any Init call, so an Initialized event raised during
            // Init is not missed.
            MainMap.Initialized += OnMapboxMapInitialized;
            MiniMap.Initialized += OnMapboxMapInitialized;
            GlobeMap.Initialized += OnMapboxMapInitialized;

            MainMap.Init(_uiStyle, _mapStyle);
            MiniMap.Init(_uiStyle, _mapStyle);
            GlobeMap.Init(_uiStyle, _mapStyle);
        }

        /// <summary>
        /// Each of the three maps calls this when it finishes; only the call that sees all three
        /// initialized proceeds, so FinishInitialization runs after the last map is ready whatever
        /// order they finish in.
        /// </summary>
        private void OnMapboxMapInitialized()
        {
            if (!(MainMap.IsInitialized && MiniMap.IsInitialized && GlobeMap.IsInitialized))
                return;
    
            FinishInitialization();
            // Queued CallOnInitialized actions run after the setups are applied, so they see the
            // active setups.
            OnInitialized?.Invoke();
        }

        private void FinishInitialization()
        {
            // The property is read only so that its getter is evaluated; the value is discarded.
            // The world bounds below are built from geo corners at latitudes 85 and -85 and
            // longitudes -180 and 210, projected through the main map.
            _ = MapBoxExtensions.AbsGeoBounds;
            
            // WorldBounds is in Unity coordinate system, so x is longitude and z is latitude.
            WorldBounds = GetWorldBounds(new GeoBounds(
                85,
                -180,
                -85,
                210
          ));
            MapCenterAsUnityCoordinate = (Vector3)WorldBounds.Center;

            _reloadTimer = 0.01f;
            // The flag is set before SetTheme and before OnInitialized fires, so a
            // CallOnInitialized made from inside those handlers runs immediately instead of being
            // queued.
            _isInitialized = true;
            
            SetTheme(Startup.ApplicationSettings.Theme);
            // Subscribed only now, so a theme change before all maps are ready does not reach
            // uninitialized maps.
            Startup.ApplicationSettings.OnSetTheme += SetTheme;
        }

        /// <summary>
        /// Each corner is projected to world space and reduced to its x and z components; left and
        /// right come from the second component, top and bottom from the first, and all four are
        /// passed to RectBounds in that order.
        /// </summary>
        private RectBounds GetWorldBounds(GeoBounds geoBounds)
        {
            var topLeft = GeoToWorldPosition(geoBounds.TopLeft.ToVector2D()).ToVector2xz();
            var botRight = GeoToWorldPosition(geoBounds.BottomRight.ToVector2D()).ToVector2xz();

            var left = topLeft.y;
            var top = topLeft.x;
            var right = botRight.y;
            var bottom = botRight.x;

            return new RectBounds(left, top, right, bottom);
        }

        /// <summary>
        /// Before initialization the action is added to the static OnInitialized event and runs
        /// when the last map finishes; afterwards it runs synchronously in the caller.
        /// </summary>
        public static void CallOnInitialized(Action action)
        {
            if (!_isInitialized)
            {
                OnInitialized += action;
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Applies the stored 2D and globe setup IDs; IDs that are empty or not in the current
        /// collection fall back to the theme's setup.
        /// </summary>
        private void SetTheme(ITheme theme)
        {
            Activate2dMapSetup(Startup.ApplicationSettings.UserPreferences.MapSetup2d);
            ActivateGlobeMapSetup(Startup.ApplicationSettings.UserPreferences.MapSetupGlobe);
        }

        /// <summary>
        /// The main map stays active for both the Map and Document views and the globe only for
        /// Globe; the minimap is not touched here. UpdateMap is called directly only for Map.
        /// </summary>
        private void ViewChanged(ViewType viewMode)
        {
            MainMap.gameObject.SetActive(viewMode == ViewType.Map || viewMode == ViewType.Document);
            GlobeMap.gameObject.SetActive(viewMode == ViewType.Globe);
            
            if (viewMode == ViewType.Map)
                UpdateMap();
        }
        
        /// <summary>
        /// Always assigns mapSetup: an empty ID or an ID not found in MapSetups yields the theme's
        /// setup with false, and only a match returns true. For example, the ID of a setup no
        /// longer in the collection gives the theme setup and false.
        /// </summary>
        private bool TryGetMapSetupById(System.Guid id, out MapSetup mapSetup)
        {
            var themeMapSetup = Startup.ApplicationSettings.Theme.MapStyle.ThemeMapSetup;
            
            if (id.Equals(Guid.Empty))
            {
                mapSetup = themeMapSetup;
                return false;
            }

            mapSetup = Startup.ApplicationSettings.MapSetups.FirstOrDefault(m => m.ContentId.Equals(id));
            bool success = mapSetup != null;
            
            if (!success)
                mapSetup = themeMapSetup;

            return success;
        }

        /// <summary>
        /// The preference is written only on a real match or with forceSave. For example, an
        /// unknown ID with forceSave false shows the theme setup but keeps the old ID stored; with
        /// forceSave true the theme setup's ContentId replaces it.
        /// </summary>
        public void Activate2dMapSetup(System.Guid id, bool forceSave = false)
        {
            var success = TryGetMapSetupById(id, out var mapSetup);
            Activate2dMapSetup(mapSetup);
            
            if (success || forceSave)
                Startup.ApplicationSettings.UserPreferences.MapSetup2d = mapSetup.ContentId;
        }
        public void ActivateGlobeMapSetup(System.Guid id, bool forceSave = false)
        {
            var success = TryGetMapSetupById(id, out var mapSetup);
            ActivateGlobeMapSetup(mapSetup);
            
            if (success || forceSave)
                Startup.ApplicationSettings.UserPreferences.MapSetupGlobe = mapSetup.ContentId;
        }
        
        /// <summary>
        /// The minimap gets its own image source from the setup, and the cache is cleared after
        /// both sources are switched and before the event fires.
        /// </summary>
        public void Activate2dMapSetup(MapSetup mapSetup)
        {
            SetMapboxImageSource(MainMap.Map, mapSetup.MainMapImageSource);
            SetMapboxImageSource(MiniMap.Map, mapSetup.MinimapImageSource);
            
            ClearMapboxCache();

            Active2dMapSetup = mapSetup;
            On2dMapSetupChanged?.Invoke(mapSetup);
        }
        /// <summary>
        /// The globe uses the setup's MainMapImageSource; the minimap is left as it is.
        /// </summary>
        public void ActivateGlobeMapSetup(MapSetup mapSetup)
        {
            SetMapboxImageSource(GlobeMap.Map, mapSetup.MainMapImageSource);
            
            ClearMapboxCache();

            ActiveGlobeMapSetup = mapSetup;
            OnGlobeMapSetupChanged?.Invoke(mapSetup);
        }

        /// <summary>
        /// Sets one style on all three maps without changing Active2dMapSetup or
        /// ActiveGlobeMapSetup and without raising either change event.
        /// </summary>
        public void SetMapboxImageSource(string styleId)
        {
            SetMapboxImageSource(MainMap.Map, styleId);
            SetMapboxImageSource(MiniMap.Map, styleId);
            SetMapboxImageSource(GlobeMap.Map, styleId);

            ClearMapboxCache();
        }

        /// <summary>
        /// Comparing with the current source ID skips SetLayerSource when the style is unchanged.
        /// </summary>
        private void SetMapboxImageSource(AbstractMap map, string styleId)
        {
            if (GetMapboxStyleId(map) != styleId)
            {
                map.ImageLayer.SetLayerSource(styleId);
            }
        }

        public string GetMapboxStyleId(AbstractMap map)
        {
            return map.ImageLayer.LayerSourceId;
        }

        /// <summary>
        /// Applies only to the main map and the globe, so the minimap keeps its image layer
        /// settings; the values are also written to the user preferences.
        /// </summary>
        public void SetQualitySettings(bool useRetina, bool useCompression, bool useMipMap)
        {
            var maps = new AbstractMap[] { MainMap.Map, GlobeMap.Map };

            foreach (var map in maps)
            {
                var imageLayer = map.ImageLayer;
                imageLayer.UseRetina(useRetina);
                imageLayer.UseCompression(useCompression);
                imageLayer.UseMipMap(useMipMap);
            }

            Startup.ApplicationSettings.UserPreferences.Retina = useRetina;
            Startup.ApplicationSettings.UserPreferences.Compression = useCompression;
            Startup.ApplicationSettings.UserPreferences.MipMap = useMipMap;
        }

        /// <summary>
        /// Deletes all Mapbox cache files through the shared MapboxAccess instance; it is called on
        /// every setup or style switch.
        /// </summary>
        public static void ClearMapboxCache()
        {
            Mapbox.Unity.MapboxAccess.Instance.ClearAllCacheFiles();
        }

        /// <summary>
        /// Runs from OnApplicationQuit to store the navigation state in the user preferences.
        /// </summary>
        private void SavePositionAndZoom()
        {
            Startup.ApplicationSettings.UserPreferences.Navigation = MapNav.GetCurrentState();
        }

        #region Mapbox Map

        /// <summary>
        /// Runs on camera changes and view switches, but returns early unless the view is Map or
        /// Document.
        /// </summary>
        private void UpdateMap()
        {
            if (CameraManager.Instance.CurrentViewType != ViewType.Map && CameraManager.Instance.CurrentViewType != ViewType.Document)
                return;
            
            var newZoom = MapNav.CameraZoom;
            
            // Uses the backing field directly because the MapNav access on the line above has
            // already assigned it; the position is flattened to y = 0 so the camera height does
            // not affect the lat/lon.
            var worldPos = _mapNav.Position.SetY(0);
            var newLatLon = WorldToGeoPosition(worldPos);
            CurrentLatLon = newLatLon;
            CurrentUtmZone = GeoConversions.GetUtmZone(CurrentLatLon.x, CurrentLatLon.y);

            // The map is updated with a zero center and only the new zoom, skipping the scaling
            // step.
            MainMap.Map.UpdateMapButSkipScalingStep(Vector2d.zero, newZoom);
        }
        
        [UsedImplicitly]
        private void OnApplicationQuit()
        {
            SavePositionAndZoom();
        }
        #endregion

        #region Convert from Mapbox-Coordinate-System
        /// <summary>
        /// Convert the given coords into the specified format.
        /// </summary>
        /// <param name="position">Position.</param>
        public Vector3 GeoToWorldPosition(Vector2d position)
        {
            return MainMap.Map.GeoToWorldPosition(position);
        }
        
        public Vector2d WorldToGeoPosition(Vector3 position)
        {
            return MainMap.Map.WorldToGeoPosition(position);
        }
        
        /// <summary>
        /// Projects onto a sphere whose radius is the globe terrain's earth radius.
        /// </summary>
        public Vector3 GeoToGlobePosition(Vector2d position)
        {
            var radius = GlobeMap.Map.Terrain.EarthRadius;
            return position.GeoToWorldGlobePosition(radius);
        }
        
        /// <summary>
        /// The point is normalized and scaled to the earth radius first, so every point on the same
        /// ray from the globe center maps to the same coordinate; for example, (0, 0, 2r) and (0,
        /// 0, r) give identical results.
        /// </summary>
        public Vector2d GlobeWorldToGeoPosition(Vector3 position)
        {
            var radius = GlobeMap.Map.Terrain.EarthRadius;
            return Conversions.GeoFromGlobePosition(position.normalized * radius, radius);
        }

        /// <summary>
        /// Each screen corner is cast onto the ground plane and then converted through the main
        /// map.
        /// </summary>
        public Vector2dBounds GetGeoBounds(RectBounds screenBounds)
        {
            return new Vector2dBounds(
                WorldToGeoPosition(ScreenRayToWorldPosition(screenBounds.LeftTop)),
                WorldToGeoPosition(ScreenRayToWorldPosition(screenBounds.RightBottom))
            );
        }
        
        /// <summary>
        /// Plane.Raycast returns false for rays parallel to the plane or pointing away from it;
        /// Vector3.zero is then returned, which is the same value as a hit at the world origin.
        /// </summary>
        public Vector3 ScreenRayToWorldPosition(Vector2 screenPt)
        {
            Ray cameraRay = MapNav.Camera.ScreenPointToRay(screenPt);
            float hitDist;
            return _mapPlane.Raycast(cameraRay, out hitDist) 
                ? cameraRay.GetPoint(hitDist) 
                : Vector3.zero;
        }

        /// <summary>
        /// Uses the same corner conversion as GetGeoBounds, but for the screen area of the UI's
        /// empty-space rect, and packs the x and y of each converted corner into GeoBounds.
        /// </summary>
        public GeoBounds GetUiRelativeGeoBounds()
        {
            var uiRelativeBounds = GetUiRelativeScreenBounds();
            var topLeft = WorldToGeoPosition(ScreenRayToWorldPosition(uiRelativeBounds.LeftTop));
            var botRight = WorldToGeoPosition(ScreenRayToWorldPosition(uiRelativeBounds.RightBottom));
            
            return new GeoBounds(topLeft.x, topLeft.y, botRight.x, botRight.y);
        }
        
        /// <summary>
        /// The code treats the rect's position as its center, so the corners are center ± half
        /// size, and y is mirrored with Screen.height. Example: height 1080, center (960, 540) and
        /// size (400, 200) give corners (1160, 640) and (760, 440), mirrored y values 440 and 640,
        /// and RectBounds(440, 1160, 640, 760).
        /// </summary>
        public RectBounds GetUiRelativeScreenBounds()
        {
            var emptySpaceRect = UiManager.Instance.Canvases.MainCanvas.UiEmptySpace.RectTr.GetScreenSpaceBounds();
            var topRight = emptySpaceRect.position + emptySpaceRect.size/2f;
            var botLeft = emptySpaceRect.position - emptySpaceRect.size/2f;

            // Screen space ois inverted, so invert y-offset
            var botY = Screen.height - topRight.y;
            var topY = Screen.height - botLeft.y;

            var botX = topRight.x;
            var topX = botLeft.x;
            
            topRight = new Vector2(botX, botY);
            botLeft = new Vector2(topX, topY);
            
            return new RectBounds(topRight.y, topRight.x, botLeft.y, botLeft.x);
        }

        /// <summary>
        /// Center of the geo bounds of the visible map area that the UI does not cover.
        /// </summary>
        public Vector2d GetUiRelativeMapCenter()
        {
            return GetUiRelativeGeoBounds().Center.ToVector2D();
        }
        #endregion

        /// <summary>
        /// Toggles the active state of various map layers. This enables or disables buildings and roads
        /// respectively without the need to reload layers or increase the amount of used MapTiles.
        /// It is important to note that all layers need to be present in the unitypackage first to ensure working functionality.
        /// Without being present while this function is called hides the contents of those layers and can only shown in the scene by direct access.
        /// This can be circumvented if those layers are added after the functioon call via modding.
        /// Note: If the toggle gets deactivated, all involved MapTiles (even the ones without relevant layers) get reloaded.
        /// Activated toggles will not reload already loaded maptiles
        /// </summary>
        /// <param name="on">If set to <c>true</c> all FeatureLayers are activated, otherwise deactivated.</param>
        public void ToggleBuildingLayer(bool on)
        {
            // Get all featureLayers from map
            foreach (var sublayer in MainMap.Map.VectorData.GetAllFeatureSubLayers())
            {
                // Note: POIs are labels and not affected
                sublayer.SetActive(on);
            }
        }

        /// <summary>
        /// Looks up the PrefabContainer in the scene on every call and sets the chosen icon both as
        /// the tile material's main texture and as the map's loading texture; Init passes false, so
        /// the clean icon is in place at start.
        /// </summary>
        public void ToggleLoadingSprite(bool useLoading)
        {
            var ic = FindObjectOfType<PrefabContainer>().ImageContainer;
            var mat = MainMap.Map.TileMaterial;

            if (useLoading)
            {
                mat.mainTexture = ic.LoadingIconTwo;
                MainMap.Map.SetLoadingTexture(ic.LoadingIconTwo);
            }
            else
            {
                mat.mainTexture = ic.LoadingIconClean;
                MainMap.Map.SetLoadingTexture(ic.LoadingIconClean);
            }
        }
    }
}
