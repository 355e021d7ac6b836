/*
 * Coordinates the four navigation handlers (UTM, 2D map, globe and well path), each owning its own
 * camera, so that exactly one camera is enabled and tagged as the main camera at a time. Switching
 * views runs a coroutine that calls the exit hook on the old handler, waits, swaps the enabled
 * camera, updates the content view mode and then calls the enter hook on the new handler. Each
 * LateUpdate compares the active camera's transform and lens with the last recorded values, firing
 * a heavy event on every change and throttled light events that also persist the navigation state.
 * It also converts zoom and positions between views and computes an edge auto-pan direction from
 * the pointer position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.ApplicationSettings.WellView;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.Navigation.NavigationHandlers;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using JetBrains.Annotations;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Dorvorio.Core.Watchables;

namespace Dorvorio.Pres.MonoBehaviours.Navigation
{
    public class CameraManager : AbstractManager
    {
        public readonly BoolWatchable            CameraIsMoving    = new BoolWatchable();
        public readonly SWatchable<ViewType> CurrentViewType = new SWatchable<ViewType>(ViewType.Map);
        
        // These events should be used cautiously, as they can slow down the processing speed of the app, or cause looping 
        public Action OnZoomChanged;
        public Action OnCameraChangedLight;
        public Action OnCameraChangedLightLate;
        /// <summary> Use with caution </summary>
        public static Action OnCameraChanged;
        public static Action OnCameraMovementCancelled;
        
        /// <summary>
        /// Maps each view type to the handler that serves it; Document shares the map handler, so
        /// several view types can resolve to the same camera.
        /// </summary>
        private Dictionary<ViewType, NavigationHandlerBase> _viewNavigator;
        public UtmNavigationHandler    UtmCamera      { get; private set; }
        public MapNavigationHandler    MapCamera      { get; private set; }
        public GlobeNavigationHandler  GlobeCamera    { get; private set; }
        public WellpathNavigationHandler WellpathCamera { get; private set; }
        
        public NavigationHandlerBase ActiveCamera { get; private set; }
        
        /// <summary>
        /// Falls back to the scene's main camera while no handler has been activated yet.
        /// </summary>
        public Camera Camera => ActiveCamera?.Camera ?? Camera.main;
        
        public NavigationHandlerBase PreviousCamera { get; private set; }

        
        /// <summary>
        /// While true, ActivateCamera ignores new requests, so a second switch cannot start in the
        /// middle of an exit/enter animation.
        /// </summary>
        public bool InCameraSwitchTransition { get; private set; }
        private float TransitionEnterTime => 0.6f;
        private float TransitionExitTime  => 0.6f;
        
        public const float DefaultAnimationSpeed = 4f;
        public const float MaxAnimationSpeed = 10f;
        /// <summary>
        /// Animation speed values run from 0 to 10.
        /// </summary>
        public static FloatRange AnimationSpeedRange => new FloatRange(0, MaxAnimationSpeed);
        
        private static           CameraManager _instance;
        public static CameraManager Instance => GetInstance(ref _instance);

        private string InactiveCameraTag => "Untagged";
        private string ActiveCameraTag   => "MainCamera";

        protected override void Init()
        {
            // Every handler is looked up once and initialised here; Init returns the handler
            // itself so it can be stored directly.
            UtmCamera      = FindObjectOfType<UtmNavigationHandler>().Init();
            MapCamera      = FindObjectOfType<MapNavigationHandler>().Init();
            GlobeCamera    = FindObjectOfType<GlobeNavigationHandler>().Init();
            WellpathCamera = FindObjectOfType<WellpathNavigationHandler>().Init();

            UtmCamera.gameObject.SetActive(false);
            GlobeCamera.gameObject.SetActive(false);
            
            _viewNavigator = new Dictionary<ViewType, NavigationHandlerBase>
            {
                {ViewType.Globe,    GlobeCamera},
                {ViewType.Map,      MapCamera},
                {ViewType.Utm,      UtmCamera},
                {ViewType.Wellbore, WellpathCamera},
                {ViewType.Document, MapCamera}
            };
            
            // Every camera starts disabled and untagged, so the SetNavigation call below leaves
            // exactly one enabled and tagged.
            foreach (var c in new[] { UtmCamera.GetComponent<NavigationHandlerBase>(), WellpathCamera, GlobeCamera, MapCamera })
            {
                c.Camera.tag             = InactiveCameraTag;
                c.Camera.enabled = false;
            }

            // Seeds the UTM handler with a state built from its own current position before the
            // saved preferences are applied.
            UtmCamera.SetCamera(new NavigationProperties(ViewType.Utm, UtmCamera.Position, 0, 90, 1, 2018));
            
            // Restores the last saved navigation, or the map at the origin; ActiveCamera is still
            // null here, so ActivateCamera takes its direct, non-coroutine path.
            var nProperties = ApplicationSettings.UserPreferences.Navigation ?? NavigationProperties.Default;
            SetNavigation(nProperties, false);

            // These subscriptions reach into other managers and input, so they are deferred until
            // scene initialisation reports completion.
            SceneInitBase.CallOnInitialized(() =>
            {
                MapManager.Instance.On2dMapSetupChanged += Set2dMapSetupAttributes;
                Set2dMapSetupAttributes(MapManager.Instance.Active2dMapSetup);
                
                MapManager.Instance.OnGlobeMapSetupChanged += SetGlobeMapSetupAttributes;
                SetGlobeMapSetupAttributes(MapManager.Instance.ActiveGlobeMapSetup);

                UiManager.Instance.Canvases.MainCanvas.OnScreenResize += () => OnCameraChangedLightLate?.Invoke();
                OnCameraChangedLight += TrySaveNavigationProperties;
                
                // Marks the camera dirty one frame later so the first throttled light event (and
                // its save) fires once the minimum time and frame spread have passed.
                InputHandler.Instance.CallNextFrame(() => _cameraIsDirty = true);
                
                // Cancel input, any pointer press and the scroll wheel all stop an animated camera
                // move in progress.
                InputHandler.Instance.OnCancel             += CancelCurrentCameraMovement;
                InputHandler.OnPointerDown                   += CancelCurrentCameraMovement;
                InputHandler.Instance.OnScrollWheel        += CancelCurrentCameraMovement;

                MapCamera.ForceUpdateMapboxFix();
            });

            IsInitialized = true;
            _onInitialized?.Invoke();
        }

        public static bool IsInitialized { get; private set; } = false;
        /// <summary>
        /// Runs the action at once if the manager is already initialised; otherwise it is queued on
        /// a static delegate invoked at the end of Init.
        /// </summary>
        public static void OnInitialized(Action callAction)
        {
            if (IsInitialized)
            {
                callAction.Invoke();
                return;
            }
            
            _onInitialized += callAction;
        }

        private void CancelCurrentCameraMovement()
        {
            ActiveCamera.CancelAnimatedNavigation();
            OnCameraMovementCancelled?.Invoke();
        }

        private int _counter;

        private void Set2dMapSetupAttributes(MapSetup setup)
        {
            WellpathCamera.SetMapSetupAttributes(setup);
            UtmCamera.SetMapSetupAttributes(setup);
            MapCamera.SetMapSetupAttributes(setup);
        }
        private void SetGlobeMapSetupAttributes(MapSetup setup)
        {
            GlobeCamera.SetMapSetupAttributes(setup);
        }
        /// <summary>
        /// Set the specific settings for the active view, but does not actually set the view state.
        /// </summary>
        private void UpdateActiveView(ViewType viewType)
        {
            switch (viewType)
            {
                case ViewType.Map:
                    Singleton<ContentManager>.Instance.Set2DViewMode();
                    break;
                case ViewType.Wellbore:
                case ViewType.Document:
                    Singleton<ContentManager>.Instance.SetCustomViewMode();
                    break;
                case ViewType.Utm:
                    Singleton<ContentManager>.Instance.Set3DViewMode();
                    break;
                case ViewType.Globe:
                    Singleton<ContentManager>.Instance.SetGlobeViewMode();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(viewType), viewType, null);
            }
        }
        
        private static Action         _onInitialized;
        /// <summary>
        /// Without animation the handler's SetCamera receives a duration of 0, so the state is
        /// applied in a single step.
        /// </summary>
        public void SetNavigation(NavigationProperties properties, bool animateTransition)
        {
            var targetCamera = _viewNavigator[properties.ViewType];
            
            ActivateCamera(targetCamera, animateTransition);
            if (animateTransition)
            {
                targetCamera.SetCamera(properties);
            }
            else
            {
                targetCamera.SetCamera(properties, 0);
            }
                
        }

        /// <summary>
        /// Document view is served by the map camera, so ActiveCamera can already equal MapCamera;
        /// clearing it first keeps ActivateCamera from returning early and lets it set the view
        /// type back to Map through its direct path.
        /// </summary>
        public void ForceEnterMapView()
        {
            if (CurrentViewType.Value == ViewType.Map)
                return;

            if (CurrentViewType.Value == ViewType.Document)
            {
                UiManager.Instance.Canvases.MainCanvas.MainTaskbar.ViewTaskbars.Exit();
            }

            if (ActiveCamera == MapCamera)
                ActiveCamera = null;

            ActivateCamera(MapCamera, false);
        }
        
        /// <summary>
        /// With no active camera the new one is enabled and tagged immediately and only the view
        /// type is updated; otherwise any running coroutine is stopped and the animated transition
        /// coroutine does the switch.
        /// </summary>
        public void ActivateCamera(NavigationHandlerBase               camera,
                                   bool                                animateTransition = true)
        {
            if (camera == ActiveCamera || InCameraSwitchTransition)
                return;

            if (ActiveCamera)
            {
                StopAllCoroutines();
                StartCoroutine(TransitionCamera(ActiveCamera, camera, animateTransition));
                return;
            }
            
            PreviousCamera       = ActiveCamera;
            ActiveCamera         = camera;
            ActiveCamera.Camera.enabled = true;
            ActiveCamera.Camera.gameObject.tag = ActiveCameraTag;
            
            CurrentViewType.Value = ActiveCamera.ViewType;
        }
        
        /// <summary>
        /// The order matters: the old handler's exit runs while its camera is still enabled, the
        /// cameras are swapped after the exit wait, and pending target properties are applied only
        /// after TransitionEnter.
        /// </summary>
        private IEnumerator TransitionCamera(NavigationHandlerBase fromCam, NavigationHandlerBase toCam, bool animateTransition)
        {
            InCameraSwitchTransition = true;

            // A destroyed or missing source camera compares as false in Unity, so there is nothing
            // to animate out of and both waits become 0 seconds.
            if (animateTransition && !fromCam)
                animateTransition = false;
            
            fromCam?.TransitionExit(toCam, TransitionExitTime);
            yield return new WaitForSeconds(animateTransition ? TransitionExitTime : 0);

            toCam.Camera.enabled          = true;
            toCam.Camera.gameObject.tag = ActiveCameraTag;

            fromCam.Camera.enabled          = false;
            fromCam.Camera.gameObject.tag = InactiveCameraTag;
            
            ActiveCamera   = toCam;
            PreviousCamera = fromCam;
            
            CurrentViewType.Value = ActiveCamera.ViewType;
            if (CurrentViewType.Value != ViewType.Document || toCam.ViewType == ViewType.Wellbore) 
                CurrentViewType.Value = toCam.ViewType;
            
            UpdateActiveView(toCam.ViewType);
            
            toCam.TransitionEnter(fromCam, TransitionEnterTime);
            // Targets queued by NavigateTo for a different view are applied here once and then
            // cleared, so they are not reapplied on a later switch.
            if (toCam.TargetPropertiesOnTransition != null)
            {
                toCam.SetCamera(toCam.TargetPropertiesOnTransition);
                toCam.TargetPropertiesOnTransition = null;
            }

            yield return new WaitForSeconds(animateTransition ? TransitionEnterTime : 0);
            InCameraSwitchTransition = false;
        }

        /// <summary>
        /// Converts the current map lat/lon to UTM in the ED50 datum; the result's height comes
        /// from MapToUtmZoom, e.g. an orthographic size of 10 gives a height of 170.
        /// </summary>
        public Vector3 GetUtmPosFromMapPos()
        {
            var currLatLong = MapManager.Instance.CurrentLatLon;
            var utm = GeoConversions.LatLonToUtm(currLatLong.x, currLatLong.y, ContentManager.UtmScaleFactor, "ED50");
            
            return new Vector3((float)utm.x, 0.1f, (float)utm.y).SetY(MapToUtmZoom());
        }

        public Vector3 GetMapPosFromUtmPos()
        {
            return GetMapPosFromUtmPos(UtmCamera.Position);
        }
        
        /// <summary>
        /// Camera x and z are multiplied by 1000 before conversion, e.g. x 450 becomes 450000; a
        /// reported zone of 0 is replaced by zone 31.
        /// </summary>
        public Vector3 GetMapPosFromUtmPos(Vector3 pos)
        {
            var utmPos = pos;

            var utmZone = MapManager.Instance.CurrentUtmZone;
            if (utmZone == 0)
                utmZone = 31;

            var latLong = GeoConversions.UtmToLatLon(utmPos.x*1000, utmPos.z*1000, utmZone, "ED50");
            
            return MapManager.Instance.GeoToWorldPosition(latLong);
        }

        /// <summary>
        /// Light events need at least 10 change checks and at least 1 second since the last light
        /// call, so at 60 checks per second the time rule dominates and at 5 per second the frame
        /// rule does (2 seconds).
        /// </summary>
        private readonly int CallCameraUpdatedSpread = 10;
        private readonly float CameraUpdateMinTime = 1f;
        public float MapToUtmZoomRate => 17;

        /// <summary>
        /// UTM height and map orthographic size differ by a factor of 17, e.g. height 340 maps to
        /// size 20.
        /// </summary>
        public float UtmToMapZoom() => UtmToMapZoom(UtmCamera.transform.position.y);
        public float UtmToMapZoom(float utmZoom) => utmZoom / MapToUtmZoomRate;

        public float MapToUtmZoom() => MapToUtmZoom(MapCamera.Camera.orthographicSize);

        public float MapToUtmZoom(float mapZoom) => mapZoom * MapToUtmZoomRate;

        float GlobeMaxZoom => 7;
        float MapToGlobeDiff => 13;

        /// <summary>
        /// Globe and map zoom differ by a constant 13 levels, e.g. map zoom 5 corresponds to globe
        /// zoom 18.
        /// </summary>
        public float GlobeToMapZoom() => GlobeToMapZoom(GlobeCamera.CameraZoom);
        public float GlobeToMapZoom(float globeZoom) => globeZoom - MapToGlobeDiff;
        public float MapToGlobeZoom() => MapToGlobeZoom(MapCamera.CameraZoom);
        public float MapToGlobeZoom(float mapZoom) => mapZoom + MapToGlobeDiff;

        /// <summary>
        /// Closes the open modal, then navigates with the default animation speed of 4.
        /// </summary>
        public void MoveTo(NavigationProperties target)
        {
            UiManager.Instance.Modals.CloseModal();
            NavigateTo(target, DefaultAnimationSpeed);
        }
        
        /// <summary>
        /// A null target is ignored. In the current view the camera animates directly and labels
        /// are marked dirty half a second after the transition time; for another view the target is
        /// stored on that handler and applied by the transition coroutine after the switch, which
        /// runs without the exit/enter waits.
        /// </summary>
        public void NavigateTo(NavigationProperties target, float transition)
        {
            if (target == null)
                return;

            var activeCam = _viewNavigator[target.ViewType];

            if (target.ViewType == CurrentViewType)
            {
                activeCam.SetCamera(target, transition);
                InputHandler.Instance.CallTimer(transition + 0.5f, MapObjectLabelManager.DirtyAll);
            }
            else
            {
                activeCam.TargetPropertiesOnTransition = target;
                ActivateCamera(activeCam, false);
            }
        }

        public void MoveToRect(Rect pos)
        {
            ActiveCamera.ZoomToRectAnimated(pos);
        }
        public void Zoom(float zoom)
        {
            ActiveCamera.ZoomAnimated(zoom);
        }
        
        public void FocusMapObject(MapObject mapObject)
        {
            FocusMapObjects(new[] { mapObject });
        }
        
        /// <summary>
        /// The input is materialised once so Any and Select do not enumerate it twice; an empty set
        /// leaves the camera unchanged, otherwise all world bounds are merged into one rectangle to
        /// zoom to.
        /// </summary>
        public void FocusMapObjects(IEnumerable<MapObject> mapObjects)
        {
            var mObjects = mapObjects as MapObject[] ?? mapObjects.ToArray();
            
            if(!mObjects.Any())
                return;
            var rect = mObjects.Select(m => m.BoundingBox.BoundsWorld).Combine();
            MoveToRect(rect);
        }

        /// <summary>
        /// In well view the wellbores are added to the ones shown; from any other view they replace
        /// the well path camera's set and the view switches with animation.
        /// </summary>
        public void OpenWellView(Wellbore[] wellbores)
        {
            if (CurrentViewType == ViewType.Wellbore)
            {
                foreach (var w in wellbores)
                {
                    WellpathCamera.AddWellbore(w);
                }
                return;
            }
            
            WellpathCamera.SetWellbores(wellBores: wellbores.Select(w => new MapObjectIdentifier(w)).ToArray());
            ActivateCamera(WellpathCamera);
        }
        
        public void OpenWellView(Wellbore wellbore)
        {
            if (CurrentViewType == ViewType.Wellbore)
            {
                WellpathCamera.AddWellbore(wellbore);
                return;
            }
            
            WellpathCamera.SetWellbores(wellBores: new[] {wellbore});
            ActivateCamera(WellpathCamera);
        }

        /// <summary>
        /// Outside Map view every object counts as not visible.
        /// </summary>
        public bool IsVisibleByCamera(MapObject mapObject)
        {
            if (CurrentViewType != ViewType.Map)
                return false;

            return IsVisibleByCamera(mapObject.ActiveWorldPosition);
        }

        /// <summary>
        /// Only viewport x and y are checked and both bounds are exclusive, so a point exactly on a
        /// screen edge counts as outside.
        /// </summary>
        public bool IsVisibleByCamera(UnityEngine.Vector3 worldPosition)
        {
            Vector3 viewPos = Camera.WorldToViewportPoint(worldPosition);
            return viewPos.x > 0 && viewPos.x < 1 && viewPos.y > 0 && viewPos.y < 1;
        }

        public Vector2 WorldToScreenPosition(Vector3 worldPosition)
        {
            return WorldToScreenPosition(CurrentViewType, worldPosition);
        }
        
        /// <summary>
        /// Uses the camera registered for the given view type, which need not be the enabled one.
        /// </summary>
        public Vector2 WorldToScreenPosition(ViewType viewType, Vector3 worldPosition)
        {
            var cam = _viewNavigator[viewType].Camera;
            return cam.WorldToScreenPoint(worldPosition);
        }
        
        /// <summary>
        /// _nextUpdateTime is reset to 0 right after each check, so CheckForCameraChanges runs on
        /// every LateUpdate once initialisation has finished.
        /// </summary>
        private float _updateInterval = 1;
        private float _nextUpdateTime;
        
        [UsedImplicitly]
        public void Update()
        {
            RefreshAutoPanning();
        }

        public bool UseAutoPanning { get; private set; }
        public Vector2 AutoPanDirection { get; private set; }
        private bool _autoPanningPending;
        /// <summary>
        /// Each edge zone is 60 px wide; a later matching edge overwrites an earlier one's value.
        /// The value is turned into a strength of 1 at the edge falling to 0 at the margin, e.g. 15
        /// px inside the top gives 15/60 = 0.25 and strength 0.75. A pointer beyond an edge
        /// (negative value) gets full strength 1, and no edge match leaves -1, meaning no panning.
        /// </summary>
        private void RefreshAutoPanning()
        {
            const float AutoPanMargin = 60f;
            if(!_autoPanningPending && !UseAutoPanning)
                return;

            if (InputHandler.IsOverUi)
            {
                AutoPanDirection = Vector2.zero;
                return;
            }
            
            var distanceToBounds = -1f;
            var mapBounds = MapManager.Instance.GetUiRelativeScreenBounds();
            var mapCenter = mapBounds.RightBottom + (mapBounds.LeftTop - mapBounds.RightBottom)/2;
            bool insideBounds = false;
            if (Input.InputHandler.MousePosition.y < mapBounds.Top + AutoPanMargin)
            {
                distanceToBounds = (Input.InputHandler.MousePosition.y - mapBounds.Top) / AutoPanMargin;
                insideBounds = true;
            }
            if (InputHandler.MousePosition.y > mapBounds.Bottom - AutoPanMargin)
            {
                distanceToBounds = (mapBounds.Bottom - InputHandler.MousePosition.y) / AutoPanMargin;
                insideBounds = true;
            }
            if (InputHandler.MousePosition.x < mapBounds.Left + AutoPanMargin)
            {
                distanceToBounds = (InputHandler.MousePosition.x - mapBounds.Left) / AutoPanMargin;
                insideBounds = true;
            }
            if (InputHandler.MousePosition.x > mapBounds.Right - AutoPanMargin)
            {
                distanceToBounds = (mapBounds.Right - InputHandler.MousePosition.x) / AutoPanMargin;
                insideBounds = true;
            }

            

            if (distanceToBounds >= 0)
            {
                distanceToBounds = (distanceToBounds - 1) * -1;
            }
            else if (insideBounds)
            {
                distanceToBounds = 1f;
            }
            
            var useAutoPan = distanceToBounds > 0f;
            // A pending request only becomes active on a frame where the pointer is outside every
            // edge zone, so enabling auto-pan with the pointer already near an edge does not pan
            // until it has left that zone.
            if (_autoPanningPending && !UseAutoPanning && !useAutoPan)
            {
                UseAutoPanning = true;
                _autoPanningPending = false;
            }

            if (!UseAutoPanning)
                return;

            // Pans from the map centre toward the pointer, scaled by the edge strength.
            var panDirection = (InputHandler.MousePosition - mapCenter).normalized;

            AutoPanDirection = distanceToBounds > 0 ? panDirection * (distanceToBounds) : Vector2.zero;
        }

        public void DeactivateAutoPanning()
        {
            SetAutoPanningActive(false);
        }
        
        /// <summary>
        /// Both enabling and disabling clear the active state and direction; enabling only marks it
        /// pending for RefreshAutoPanning.
        /// </summary>
        public void SetAutoPanningActive(bool active)
        {
            _autoPanningPending = active;
            UseAutoPanning = false;
            AutoPanDirection = Vector2.zero;
        }

        private Vector3 _positionToMoveTo;
        
        [UsedImplicitly]
        public void LateUpdate()
        {
            if(!SceneInitBase.InitializationFinished || !IsInitialized)
                return;
            
            if(Time.time >= _nextUpdateTime)
            {
                _nextUpdateTime = Time.time + _updateInterval;
                CheckForCameraChanges();
                _nextUpdateTime = 0;
            }
        }
        
        /// <summary>
        /// In well view the map camera's state is saved instead of the well path camera's, so the
        /// restore in Init reopens the map.
        /// </summary>
        private void TrySaveNavigationProperties()
        {
            ApplicationSettings.UserPreferences.Navigation =
                CurrentViewType == ViewType.Wellbore ? MapCamera.GetCurrentState() : ActiveCamera.GetCurrentState();
        }

        private bool _cameraIsDirty = true;
        
        /// <summary> Only uses logic on specific variables to check for changes. Will not check the mapSetup for changes. </summary>
        private void CheckForCameraChanges()
        {
            _framesSinceCameraUpdateCall++;
            _timeSinceCameraUpdateCall += Time.deltaTime;

            
            var cameraTransform = Camera.transform;
            var pos = cameraTransform.position;
            var ang = cameraTransform.eulerAngles;
            var siz = Camera.orthographicSize;
            var fov = Camera.fieldOfView;
            
            // The map camera's height is ignored so only its x/z, angle and orthographic size
            // count as movement.
            if(ActiveCamera == MapCamera)
                pos.y = 0;
            
            // Zoom changes also set CameraIsMoving, so a zoom-only change still updates the stored
            // size and marks the camera dirty.
            var zoomDirty = !Mathf.Approximately(_lastCameraSize, siz) || !Mathf.Approximately(_lastCameraFieldOfView, fov);

             CameraIsMoving.Value = (!pos.EqualsApprox(_lastCameraPosition, .0001f) || !ang.EqualsApprox(_lastCameraAngle, .0001f)) || zoomDirty;

            if(zoomDirty)
                OnZoomChanged?.Invoke();
            
            // Last values are stored only when a change is detected, so each comparison is against
            // the last moving state with a tolerance of 0.0001 per component.
            if (CameraIsMoving)
            {
                _lastCameraPosition    = pos;
                _lastCameraAngle       = ang;
                _lastCameraSize        = siz;
                _lastCameraFieldOfView = fov;

                _cameraIsDirty = true;
                
                OnCameraChanged?.Invoke();
            }
            
            // Light events fire once the camera is dirty and both throttling limits are met; the
            // dirty flag stays set through quiet checks, so the last movement is always eventually
            // reported.
            if (_cameraIsDirty && _timeSinceCameraUpdateCall >= CameraUpdateMinTime && _framesSinceCameraUpdateCall >= CallCameraUpdatedSpread)
            {
                _cameraIsDirty = false;
                _framesSinceCameraUpdateCall = 0;
                _timeSinceCameraUpdateCall = 0;
                OnCameraChangedLight?.Invoke();
                OnCameraChangedLightLate?.Invoke();
            }
        }

        private Vector3 _lastCameraPosition;
        private Vector3 _lastCameraAngle;
        private float   _lastCameraSize;
        private float   _lastCameraFieldOfView;
        private int   _framesSinceCameraUpdateCall;
        private float _timeSinceCameraUpdateCall;
    }
}
