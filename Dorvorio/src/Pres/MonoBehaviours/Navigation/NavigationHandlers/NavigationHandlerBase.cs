/*
 * Shared base for camera navigation handlers. It owns the clamped zoom value, the eased zoom
 * target, the cached DOTween tweeners and the camera references, and leaves moving, rotating,
 * tilting, framing and resetting to subclasses. Setting CameraZoom raises a static event that each
 * initialized handler subscribes its Zoom to, so a zoom change on any handler runs Zoom on all of
 * them. Convenience overloads fill in a 4-second transition and forward to the abstract versions.
 * Input helpers turn wheel or pinch gestures into a proposed zoom, and GetCurrentState packs the
 * pose, zoom, timeline year and any wellbore settings into NavigationProperties.
 */
using System;
using System.Linq;
using DG.Tweening;
using DG.Tweening.Core;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Watchables;
using Dorvorio.Models.ApplicationSettings.WellView;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Mapbox.Utils;
using JetBrains.Annotations;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Navigation.NavigationHandlers
{
    public abstract class NavigationHandlerBase : MonoBehaviour, INavigationHandlerSettings
    {
        #region Static
        /// <summary>
        /// Static, so it is shared by all handlers: InitNavigationHandlerBase adds each handler's
        /// Zoom, and every CameraZoom set on any handler invokes all of them.
        /// </summary>
        public static event Action AnyCameraZoomChanged;
        public static readonly FloatRange CameraTiltRange = new FloatRange(-90f, 90f);

        /// <summary>
        /// Zoom limits for map views, 1.1 to 20, with 6 as the default. CameraZoomRange below
        /// starts from MapManager's range, not from this field.
        /// </summary>
        public static readonly FloatRange MapZoomRange = new FloatRange(1.1f, 20);
        public static readonly float MapDefaultZoom = 6f;

        /// <summary>
        /// Zoom limits and default for world views.
        /// </summary>
        public static readonly FloatRange WorldZoomRange = new FloatRange(0.6f, 20f);
        public static readonly float WorldDefaultZoom = 2f;
        
        public static readonly FloatRange TiltRange = new FloatRange(-90f, 90f);
        #endregion

        #region Properties
        protected abstract float MouseZoomSpeed { get; }
        protected abstract float PinchZoomSpeed { get; }
        public abstract Vector2d GeoPosition { get; }
        #endregion

        #region Variables
        // Settings
        [Header("CameraSettings:")]
        [SerializeField] protected float _panSpeedMultiplier = 1f;
        /// <summary>
        /// Serialized speeds, exposed read-only through the properties further down.
        /// </summary>
        [SerializeField] protected float _horizontalRotationSpeed = 200f;
        [SerializeField] protected float _verticalRotationSpeed = 100f;
        [SerializeField] protected float _rotationSpeed = 8f;

        [SerializeField] protected Ease _easeMode;

        /// <summary>
        /// Fixed at OutQuart; the map handler eases its SetPosition pan tweens with it.
        /// </summary>
        public Ease EaseMode { get; } = Ease.OutQuart;
        /// <summary>
        /// Smoothing time in seconds for eased zooming, passed to SmoothDamp by the map handler;
        /// SetCamera overwrites it with its transition.
        /// </summary>
        public float AnimatedZoomTime { get; set; } = 0.25f;
        /// <summary>
        /// Clamp bounds for both CameraZoom and TargetAnimatedZoom.
        /// </summary>
        public FloatRange CameraZoomRange { get; protected set; } = MapManager.MapZoomRange;

        /// <summary>
        /// Replaced by Screen.dpi in InitNavigationHandlerBase, unless the screen reports a dpi of
        /// 0.
        /// </summary>
        protected float _dpiCompensate = 0.01f;

        // Bools for debugging only
        [Header("Bools for debugging only")]
        [SerializeField] protected bool _isPinchZooming;
        [SerializeField] protected bool _pinching;
        [SerializeField] protected bool _panning;
        [SerializeField] protected bool _isRotating;

        // Gimbal lock elements
        [Header("Gimbal lock elements")]
        [SerializeField] protected Transform _cameraTilt;
        private Transform _cameraTr;

        [SerializeField] private Camera _camera;

        /// <summary>
        /// Target that eased zooming moves CameraZoom toward; equal to CameraZoom when no eased
        /// zoom is in progress.
        /// </summary>
        [Space]
        private float _targetAnimatedZoom;
        /// <summary>
        /// Velocity carried between frames through SmoothDamp's ref argument.
        /// </summary>
        protected float _animatedZoomSpeed;

        private float _cameraZoom;

        // Cached tweeners:
        protected Tweener _cameraPanTweener;
        /// <summary>
        /// The pan, rotation, tilt and zoom tweens are cached so IsMoving can check them and
        /// CancelAnimatedNavigation can kill them.
        /// </summary>
        protected Tweener _cameraRotationTweener;
        protected Tweener _cameraTiltTweener;
        protected Tweener _cameraZoomTweener;

        /// <summary>
        /// False until InitNavigationHandlerBase runs; the map handler's Update and LateUpdate
        /// return early while it is false.
        /// </summary>
        protected bool _cameraInitialized;

        /// <summary>
        /// Observable copy of the zoom, written on every CameraZoom assignment.
        /// </summary>
        public readonly FloatWatchable WatchableCameraZoom = new FloatWatchable();
        #endregion
        #region Functions
        public NavigationHandlerBase Base => this;

        public float PanSpeedMultiplier => _panSpeedMultiplier;
        public float HorizontalRotationSpeed => _horizontalRotationSpeed;
        public float VerticalRotationSpeed => _verticalRotationSpeed;
        public float RotationSpeed => _rotationSpeed;

        #region Initialization and elements

        /// <summary>
        /// Must run before the handler is used. Each call adds another subscription of Zoom to the
        /// static event.
        /// </summary>
        public NavigationHandlerBase InitNavigationHandlerBase()
        {
            if (Screen.dpi != 0) _dpiCompensate = Screen.dpi;
            AnyCameraZoomChanged += Zoom;
            _cameraInitialized = true;
            return this;
        }

        #endregion
        
        public abstract void SetMapSetupAttributes(MapSetup mapSetup);

        #region Position-functions
        protected Transform RootTr => transform;
        protected Transform CameraTr => Camera.transform;
        public Camera Camera => _camera;
        /// <summary>
        /// Every write is clamped to CameraZoomRange, so an eased zoom never aims past the limits.
        /// </summary>
        protected float TargetAnimatedZoom
        {
            get => _targetAnimatedZoom;
            set => _targetAnimatedZoom = CameraZoomRange.Clamp(value);
        }

        /// <summary>
        /// Stores the value clamped to CameraZoomRange, then fires the static event on every set,
        /// changed or not. WatchableCameraZoom receives the value as passed, before clamping: with
        /// a range of 1.1 to 20, setting 25 stores 20 but the watchable gets 25.
        /// </summary>
        public float CameraZoom
        {
            get => _cameraZoom;
            set
            {
                _cameraZoom = CameraZoomRange.Clamp(value);
                AnyCameraZoomChanged?.Invoke();
                WatchableCameraZoom.Value = value;
            }
        }

        /// <summary>
        /// Zoom recorded when this handler last exited a view; the map handler restores it when
        /// entered from the globe.
        /// </summary>
        public float ZoomOnViewExit { get; protected set; }
        #endregion

        public abstract void TransitionEnter(NavigationHandlerBase fromCam, float transitionTime);
        public abstract void TransitionExit(NavigationHandlerBase toCam, float transitionTime);
        /// <summary>
        /// Local position of the root transform, not world position; setting it moves the camera
        /// without a tween.
        /// </summary>
        public Vector3 Position
        {
            get => RootTr.localPosition;
            protected set => RootTr.localPosition = value;
        }

        public NavigationProperties TargetPropertiesOnTransition { get; set; }
        /// <summary>
        /// Yaw of the root transform.
        /// </summary>
        public float CameraRotation => RootTr.transform.localEulerAngles.y;
        /// <summary>
        /// Unity reports Euler angles from 0 to 360, so a tilt of -10 degrees reads as 350.
        /// </summary>
        public float CameraTilt => _cameraTilt.transform.localEulerAngles.x;
        /// <summary>
        /// True only for the camera manager's active camera, and never during a camera switch
        /// transition.
        /// </summary>
        public bool CameraActive => (CameraManager.Instance.ActiveCamera == this && !CameraManager.Instance.InCameraSwitchTransition);


        /// <summary>
        /// True while any cached tweener exists and is active. Zoom tweens started by ZoomAnimated
        /// are not cached, so they are not counted.
        /// </summary>
        public bool IsMoving => new[] {_cameraPanTweener, _cameraRotationTweener, _cameraTiltTweener, _cameraZoomTweener}.Any(t => t != null && t.IsActive());
        /// <summary>
        /// Uses a 4-second transition.
        /// </summary>
        public void SetCamera(NavigationProperties properties)
        {
            SetCamera(properties, 4f);
        }
        /// <summary>
        /// If a WellpathNavigationHandler is on the same GameObject, it receives the wellbore
        /// settings and identifiers first. With none, the null-conditional call is skipped and its
        /// arguments are not evaluated.
        /// </summary>
        public void SetCamera(NavigationProperties navigationProperties, float transition)
        {
            var wellNav = GetComponent<WellpathNavigationHandler>();
            wellNav?.SetWellbores(navigationProperties.WellViewSettings, navigationProperties.MapObjectIdentifiers.ToArray());
            SetCamera(navigationProperties.Position, navigationProperties.Rotation, navigationProperties.Tilt, navigationProperties.Zoom, transition);
        }

        public void SetCamera(Transform pivot, float rotation, float tilt, float zoom)
        {
            SetCamera(pivot, rotation, tilt, zoom, 4f);
        }
        /// <summary>
        /// Uses the pivot's world position, while Position reads the local position.
        /// </summary>
        public void SetCamera(Transform pivot, float rotation, float tilt, float zoom, float transition)
        {
            SetCamera(pivot.position, rotation, tilt, zoom, transition);
        }

        /// <summary>
        /// This overload and the ones below fill in a 4-second transition.
        /// </summary>
        public void SetPosition(Vector3 position)
        {
            SetPosition(position, 4f);
        }
        
        public void SetRotation(float rotation)
        {
            SetRotation(rotation, 4f);
        }
        public void SetTilt(float tilt)
        {
            SetTilt(tilt, 4f);
        }
        public void SetCamera(Vector3 position, float rotation, float tilt, float zoom)
        {
            SetCamera(position, rotation, tilt, zoom, 4f);
        }
        #endregion

        #region Move operations
        /// <summary>
        /// Stops eased zooming by syncing the target to the current zoom, and kills each cached
        /// tween.
        /// </summary>
        public void CancelAnimatedNavigation()
        {
            CancelAnimatedZoom();
            if (_cameraPanTweener != null) _cameraPanTweener.Kill();
            if (_cameraRotationTweener != null) _cameraRotationTweener.Kill();
            if (_cameraTiltTweener != null) _cameraTiltTweener.Kill();
            if (_cameraZoomTweener != null) _cameraZoomTweener.Kill();
        }
        public abstract void SetPosition(Vector3 position, float transition); //Has Left-Z axis
        #endregion

        #region Camera operations
        // Rotations
        public abstract void SetRotation(float rotation, float transition);

        //Tilted
        public abstract void SetTilt(float tilt, float transition);


        public abstract void SetCamera(Vector3 position, float rotation, float tilt, float zoom, float transition);

        #endregion

        #region Zoom
        public abstract void ZoomToRectAnimated(Rect pos);
        /// <summary>
        /// Tweens CameraZoom from its current value to zoom over speed seconds. Each step also
        /// syncs the eased target, so LateUpdate's SmoothDamp does not pull against the tween.
        /// </summary>
        protected void ZoomAnimated(float zoom, float speed)
        {
            DOSetter<float> setter = x =>
            {
                CameraZoom = x;
                CancelAnimatedZoom();
            };
            DOTween.To(() => CameraZoom, setter, zoom, speed);
        }
        /// <summary>
        /// Makes the target equal to the current zoom, which LateUpdate treats as no eased zoom in
        /// progress.
        /// </summary>
        protected void CancelAnimatedZoom()
        {
            TargetAnimatedZoom = CameraZoom;
        }
        /// <summary>
        /// Runs, through the static event, on each initialized handler whenever any handler's
        /// CameraZoom is set.
        /// </summary>
        protected abstract void Zoom();
        /// <summary>
        /// Unity's "Mouse ScrollWheel" axis for this frame; 0 without scrolling.
        /// </summary>
        protected static float MouseWheelScrolledBy => UnityEngine.Input.GetAxis("Mouse ScrollWheel");
        public abstract void ZoomAnimated(float zoom);
        /// <summary>
        /// Returns a proposed zoom without applying it. With exactly two touches, it compares the
        /// finger distance now with the distance before this frame's movement. Fingers going from
        /// 200 to 240 pixels apart give a difference of -40, which at a pinch speed of 0.05 raises
        /// the zoom by 2. Otherwise it adds the wheel axis times MouseZoomSpeed.
        /// </summary>
        protected float UpdateZoom()
        {
            float zoom;
            if (UnityEngine.Input.touchCount == 2)
            {
                _isPinchZooming = true;
                Touch touch0 = UnityEngine.Input.GetTouch(0);
                Touch touch1 = UnityEngine.Input.GetTouch(1);

                Vector2 touch0PrevPos = touch0.position - touch0.deltaPosition;
                Vector2 touch1PrevPos = touch1.position - touch1.deltaPosition;

                float prevTouchDeltaMag = (touch0PrevPos - touch1PrevPos).magnitude;
                float touchDeltaMag = (touch0.position - touch1.position).magnitude;

                float deltaMagDiff = prevTouchDeltaMag - touchDeltaMag;
                zoom = CameraZoom - (deltaMagDiff * PinchZoomSpeed);
            }
            else
            {
                zoom = CameraZoom + (MouseWheelScrolledBy * MouseZoomSpeed);
            }
            return zoom;
        }
        #endregion

        #region AutoPanning
        public abstract void AutoPanMap();
        #endregion

        #region Reset
        public abstract void ResetCamera();
        protected abstract float DefaultCameraRotation { get; }
        protected abstract float DefaultCameraTilt { get; }
        #endregion

        #region GetState
        /// <summary>
        /// Without fullBuild, a handler whose GameObject has a WellpathNavigationHandler starts
        /// from the map camera's state. Otherwise it builds the state from its own view type,
        /// position, rotation, tilt, zoom and the timeline year. Whenever a wellpath handler
        /// exists, its active wellbores and preferences are added.
        /// </summary>
        public NavigationProperties GetCurrentState(bool fullBuild = false)
        {
            var wellNav = WellNav;
            bool anyWells = wellNav != null;
            var prop = anyWells && !fullBuild ? CameraManager.Instance.MapCamera.GetCurrentState() : new NavigationProperties(ViewType, Position, CameraRotation, CameraTilt, CameraZoom, CurrentYear);
            if (anyWells)
            {
                prop.MapObjectIdentifiers = wellNav.ActiveWellbores.Select(w => new MapObjectIdentifier(w)).ToArray();
                prop.WellViewSettings = wellNav.GetCurrentPreferences(fullBuild);
            }
            return prop;
        }
        /// <summary>
        /// Looked up with GetComponent on every access.
        /// </summary>
        private WellpathNavigationHandler WellNav => GetComponent<WellpathNavigationHandler>();

        /// <summary>
        /// Year currently selected on the UI timeline.
        /// </summary>
        private int CurrentYear => UiManager.Instance.Timeline.CurrentYear;
        public abstract float GetEntryZoom();
        #endregion

        public abstract ViewType ViewType { get; }
    }
}
