/*
 * Drives the camera for the Utm view. Each LateUpdate reads mouse, keyboard and touch input to
 * pan, orbit, tilt and zoom a rig built from a root transform and a tilt transform. Panning and
 * wheel zoom move the root. Orbiting yaws the root and pitches the tilt transform, with the pitch
 * clamped to CameraTiltRange. Scripted moves go through SetCamera, which sets position, rotation
 * and tilt either at once or with DOTween tweens, and raises the static IsAnimating flag for a
 * while. Switching to or from the Map view tweens the rig between a straight-down pose and a
 * 65-degree tilt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using HighlightPlus;
using JetBrains.Annotations;
using Mapbox.Unity.Utilities;
using Mapbox.Utils;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Navigation.NavigationHandlers
{
    using Input = UnityEngine.Input;

    public class UtmNavigationHandler : NavigationHandlerBase
    {
        /// <summary>
        /// Used by AltZoom as the distance the root moves per unit of wheel scroll, before damping.
        /// </summary>
        protected override float MouseZoomSpeed => 10;
        protected override float PinchZoomSpeed => 0.5f;

        /// <summary>
        /// Radius of the sphere cast along the mouse ray. Its hit decides whether AltZoom damps its
        /// step.
        /// </summary>
        [Header("Utm settings: ")] public float RaycastRadius = 5f;

        private bool _hasRaycastHit;
        private RaycastHit _raycastHit;
        [SerializeField] private bool _invertOrbitX = false;
        [SerializeField] private bool _invertOrbitY = false;
        /// <summary>
        /// Distance that maps to full zoom speed. AltZoom divides the hit distance by it, so a hit
        /// 6 units away with the default 15 gives a damping of 0.4.
        /// </summary>
        public float MaxDampingDistance = 15f;
        private float _speedDamping = 1f;

        private Transform _cameraPivot;

        private float FieldOfView => 50;
        private float MaxZoomDistance => -40;
        private float _currentZoomLevel;
        private bool _autoRotate;

        /// <summary>
        /// Static, so the flag is shared by every instance of this handler.
        /// </summary>
        public static bool IsAnimating { get; private set; }
        private Coroutine _animationBoolRoutine;
        
        public override Vector2d GeoPosition => MapManager.Instance.WorldToGeoPosition(CameraManager.Instance.GetMapPosFromUtmPos());

        public UtmNavigationHandler Init()
        {
            InitNavigationHandlerBase();
            // The pivot is taken from the root's second child by index, so the rig's child order
            // must keep it there. LateUpdate scales this transform every frame.
            _cameraPivot = RootTr.GetChild(1);
            // Setting the target equal to the current zoom keeps LateUpdate's SmoothDamp from
            // animating at start-up.
            CameraZoom = MapDefaultZoom;
            TargetAnimatedZoom = CameraZoom;
            
            return this;
        }

        public override void SetMapSetupAttributes(MapSetup mapSetup)
        {
            Camera.backgroundColor = mapSetup.MapBackgroundColor;
        }

        public override void AutoPanMap()
        {
        }

        public override void ResetCamera()
        {
        }

        public override float GetEntryZoom()
        {
            return 1;
        }

        /// <summary>
        /// The defaults return the current rotation and tilt, so the rig has no separate rest pose.
        /// </summary>
        protected override float DefaultCameraRotation => CameraRotation;
        protected override float DefaultCameraTilt => CameraTilt;

        public override ViewType ViewType => ViewType.Utm;

        [UsedImplicitly]
        public void LateUpdate()
        {
            // Nothing runs until the base class marks the camera as initialized.
            if (!_cameraInitialized) return;
            if (CameraActive)
            {
                InputUpdate();
                if (InputHandler.MouseSpace == InputHandler.Space.OverMap)
                {
                    // The zoom eases toward the target set by ZoomAnimated. Zoom and wheel input
                    // cancel this by calling CancelAnimatedZoom.
                    if (CameraZoom != TargetAnimatedZoom)
                        CameraZoom = Mathf.SmoothDamp(CameraZoom, TargetAnimatedZoom, ref _animatedZoomSpeed,
                            AnimatedZoomTime);
                    // Scales the pivot with the camera's local z. For example, z = 50 gives a
                    // scale of 0.5 on each axis.
                    _cameraPivot.localScale = Vector3.one / 100f * CameraTr.localPosition.z;
                    if (_autoRotate)
                    {
                        // Yaws the root at _rotationSpeed degrees per second, because it is scaled
                        // by deltaTime.
                        RootTr.Rotate(Vector3.down, _rotationSpeed * Time.deltaTime);
                    }
                }
            }
        }

        private void InputUpdate()
        {
            // Any key press without left Control stops auto-rotation. Control or Command with R
            // toggles it below.
            if (!Input.GetKey(KeyCode.LeftControl) && Input.anyKeyDown)
            {
                _autoRotate = false;
            }
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.LeftCommand))
            {
                if (Input.GetKeyDown(KeyCode.R))
                {
                    _autoRotate = !_autoRotate;
                }
            }
            
            if (Input.touchCount == 0) _isPinchZooming = false;

            Ray ray = Camera.ScreenPointToRay(Input.mousePosition);
            // The hit result is kept in fields so that AltZoom, which runs later through the base
            // zoom path, can damp its step.
            _hasRaycastHit = Physics.SphereCast(ray, RaycastRadius, out _raycastHit, Camera.farClipPlane);

            if (_hasRaycastHit)
            {
                SetPivot(_raycastHit.point);
                _hasRaycastHit = true;
            }

            if (!_hasRaycastHit)
            {
                SetPivot(_cameraTilt.position);
            }

            if (InputHandler.DraggingMap)
            {
                bool leftMouse = Input.GetMouseButton(0);
                bool rightMouse = Input.GetMouseButton(1);
                if (Input.GetMouseButton(2))
                {
                    // A two-finger drag that is not a pinch pans by the first touch's delta,
                    // divided by 10 and by the DPI factor.
                    if (Input.touchCount == 2 && !_pinching)
                    {
                        var touchDelta = Input.touches[0].deltaPosition;
                        var finalValue = Vector2.one * touchDelta / 10f / _dpiCompensate;
                        SetPosition(Position + RootTr.TransformDirection(finalValue), 0);
                    }
                    else
                    {
                        // The mouse pan scales with the orthographic size and the multiplier
                        // divided by 1000. For example, a 10-pixel move with a multiplier of 1000
                        // and a size of 5 moves 50 units along the camera's axes.
                        var finalValue = InputHandler.MouseMoveDelta * (_panSpeedMultiplier / 1000f) *
                                         Camera.orthographicSize;
                        SetPosition(Position + CameraTr.TransformDirection(finalValue), 0);
                        _panning = true;
                    }
                }

                // Orbiting needs one touch, or the left button held without the right. It is
                // skipped during a pinch zoom.
                if (Input.touchCount == 1 || (leftMouse && !rightMouse))
                {
                    // Orbit camera
                    if (!_isPinchZooming)
                    {
                        // The drag is taken as a fraction of the screen size. For example, 192
                        // pixels across a 1920-wide screen with a horizontal speed of 180 yaws by
                        // 18 degrees.
                        var deltaX = InputHandler.MouseMoveDelta.x / Screen.width * _horizontalRotationSpeed *
                                     (_invertOrbitX ? -1 : 1);
                        var deltaY = InputHandler.MouseMoveDelta.y / Screen.height * _verticalRotationSpeed *
                                     (_invertOrbitY ? -1 : 1);
                        RootTr.Rotate(new Vector3(0, deltaX, 0));
                        _cameraTilt.Rotate(new Vector3(deltaY, 0, 0));

                        // localEulerAngles.x is always in 0–360. The upper clamp therefore only
                        // checks angles below 180, which are the real positive tilts.
                        if (_cameraTilt.localEulerAngles.x > CameraTiltRange.To &&
                            _cameraTilt.localEulerAngles.x < 180)
                        {
                            _cameraTilt.localEulerAngles =
                                new Vector3(CameraTiltRange.To, _cameraTilt.localEulerAngles.y,
                                    _cameraTilt.localEulerAngles.z);
                        }

                        // Angles above 180 stand for negative tilts. For example, 350 becomes −10
                        // and is clamped up to a From of 10.
                        if (_cameraTilt.localEulerAngles.x < CameraTiltRange.From ||
                            (_cameraTilt.localEulerAngles.x - 360 < CameraTiltRange.From &&
                             _cameraTilt.localEulerAngles.x > 180))
                        {
                            _cameraTilt.localEulerAngles =
                                new Vector3(CameraTiltRange.From, _cameraTilt.localEulerAngles.y,
                                    _cameraTilt.localEulerAngles.z);
                        }
                    }
                }
            }

            if (InputHandler.IsOverMap)
            {
                if (MouseWheelScrolledBy != 0 || Input.touchCount == 2)
                {
                    float zoomBefore = CameraZoom;
                    CameraZoom = UpdateZoom();
                    // A change from the wheel or a pinch cancels any animated zoom, so SmoothDamp
                    // does not pull the zoom back.
                    if (!Mathf.Approximately(CameraZoom, zoomBefore))
                        CancelAnimatedZoom();
                }
            }

            // Releasing any of the three mouse buttons ends panning.
            if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1) || Input.GetMouseButtonUp(2))
            {
                _panning = false;
            }
        }

        public bool ShouldDoTransition()
        {
            // True when the camera looks almost straight down (tilt of 85° or more) and the zoom
            // is below 3.
            return _cameraTilt != null &&
                   (_cameraTilt.transform.localEulerAngles.x >= 85 &&
                    CameraZoom < 3);
        }

        private void UpdatePivot()
        {
            CameraTr.parent = null;
            _cameraTilt.parent = null;

            RootTr.position = _cameraTilt.position;

            CameraTr.parent = _cameraTilt;
            _cameraTilt.parent = RootTr;
        }

        [UsedImplicitly]
        public void Zoom(float deltaZoom)
        {
            // Applies the change at once and drops any animated zoom that is running.
            CameraZoom += deltaZoom;
            CancelAnimatedZoom();
        }

        [UsedImplicitly]
        public override void ZoomAnimated(float deltaZoom)
        {
            // Only moves the target. LateUpdate eases CameraZoom toward it.
            TargetAnimatedZoom += deltaZoom;
        }

        public void ToggleRotation(bool rotate)
        {
            _autoRotate = rotate;
        }

        public override void ZoomToRectAnimated(Rect pos)
        {
            // Uses the rect's position, which is its minimum corner and not its centre, with
            // rotation 0, tilt 15 and zoom 5.
            SetCamera(pos.position.ToVector3xz(), 0, 15, 5);
        }

        protected override void Zoom()
        {
            // Zoom input is ignored during a camera switch or while this camera is inactive.
            if (CameraManager.Instance.InCameraSwitchTransition || !CameraActive) return;
            AltZoom();
            return;

        }

        private void AltZoom()
        {
            Ray ray = Camera.ScreenPointToRay(Input.mousePosition);
            Vector3 direction = ray.direction.normalized;
            if (_hasRaycastHit)
            {
                // With a close hit, damping is the hit's distance from this object over
                // MaxDampingDistance, so the zoom slows near surfaces.
                if (Vector2.Distance(Camera.transform.position, _raycastHit.point) <= MaxDampingDistance)
                {
                    var dist = Vector3.Distance(_raycastHit.point, transform.position);
                    _speedDamping = dist / MaxDampingDistance;
                }
            }
            else
            {
                // Without a hit, damping eases back toward 1. It closes half the gap above 0.6 and
                // 5% below. For example, 0.4 goes to 0.43 and 0.8 goes to 0.9.
                _speedDamping = Mathf.Lerp(_speedDamping, 1, _speedDamping > 0.6f ? 0.5f : .05f);
            }

            // Moves the root along the mouse ray over 0.2 s. The step is 10 × damping × the scroll
            // amount, and the tween is not stored.
            RootTr.DOMove(
                Position + direction * MouseZoomSpeed * _speedDamping * MouseWheelScrolledBy, .2f);
        }

        private void SetPivot(Vector3 worldPosition)
        {
        }

        public override void TransitionEnter(NavigationHandlerBase fromCam, float transitionTime)
        {
            // Only entering from the Map view changes the camera. The other known views do
            // nothing, and any other value throws.
            var previousViewType = fromCam.ViewType;
            switch (previousViewType)
            {
                case ViewType.Utm:
                    break;
                case ViewType.Globe:
                    break;
                case ViewType.Wellbore:
                    break;
                case ViewType.Map:
                    // Snaps to the Utm position that matches the map, looking straight down at
                    // tilt 90, then tweens out of the 2D pose.
                    SetCamera(new NavigationProperties(ViewType, CameraManager.Instance.GetUtmPosFromMapPos(), 0, 90, 0), 0);
                    Transition2D(false, transitionTime);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(previousViewType), previousViewType, null);
            }
        }

        public override void TransitionExit(NavigationHandlerBase toCam, float transitionTime)
        {
            var newViewType = toCam.ViewType;
            switch (newViewType)
            {
                case ViewType.Utm:
                    break;
                case ViewType.Globe:
                    break;
                case ViewType.Wellbore:
                    break;
                case ViewType.Map:
                    // Leaving for the Map view tweens the rig into the straight-down pose before
                    // the switch.
                    Transition2D(true, transitionTime);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(newViewType), newViewType, null);
            }
        }

        private void Transition2D(bool to2D, float time)
        {
            var ease = Ease.InOutSine;
            // Both directions reset the yaw to 0 and tilt to 90 for 2D or 65 for 3D. Only the move
            // into 2D also sets the root's height to the map's zoom height.
            RootTr.transform.DORotate(new Vector3(0, 0, 0), time).SetEase(ease);
            _cameraTilt.transform.DOLocalRotate(new Vector3(to2D ? 90 : 65, 0, 0), time).SetEase(ease);
            if (to2D)
                RootTr.DOMove(Position.SetY(CameraManager.Instance.MapToUtmZoom()), time).SetEase(ease);
        }

        private float GetFieldOfView(float distance)
        {
            float height = 2.0f * distance * Mathf.Tan(Camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            var angle = 2.0f * Mathf.Atan(height * 0.5f / distance) * Mathf.Rad2Deg;
            return angle;
        }
        
        public override void SetPosition(Vector3 position, float transition)
        {
            // A transition of zero sets the value at once. Any other value tweens over that many
            // seconds and stores the tweener in the base class field.
            if (transition == 0f)
            {
                RootTr.position = position;
            }
            else
            {
                _cameraPanTweener =
                    RootTr.DOMove(position, transition)
                        .SetEase(_easeMode);
                
            }
        }

        public override void SetRotation(float rotation, float transition)
        {
            if (transition == 0f)
            {
                RootTr.eulerAngles = Vector3.up * rotation;
            }
            else
            {
                // This tween sets no ease, unlike the position and tilt tweens.
                _cameraRotationTweener = RootTr.DORotate(Vector3.up * rotation,
                        transition);
              
            }
        }

        public override void SetTilt(float tilt, float transition)
        {
            if (transition == 0f)
            {
                _cameraTilt.localEulerAngles = Vector3.right * tilt;
            }
            else
            {

                _cameraTiltTweener = _cameraTilt
                    .DOLocalRotate(Vector3.right * tilt, transition)
                    .SetEase(_easeMode);
            }
        }

        public override void SetCamera(Vector3 position, float rotation, float tilt, float zoom, float transition)
        {
            if (gameObject.activeSelf)
            {
                // The flag coroutine only restarts while the object is active, because Unity
                // cannot start a coroutine on an inactive object. A new call replaces the old
                // timer.
                if (_animationBoolRoutine != null) StopCoroutine(_animationBoolRoutine);
                _animationBoolRoutine = StartCoroutine(AnimationBool());
            }
            SetPosition(position, transition);
            SetRotation(rotation, transition);
            SetTilt(tilt, transition);
        }
        /// <summary>
        /// IsAnimating stays true for four seconds after a camera move. A newer call to SetCamera
        /// replaces the running coroutine, so only the latest move clears the flag.
        /// </summary>
        IEnumerator AnimationBool()
        {
            IsAnimating = true;
            yield return new WaitForSeconds(4f);
            IsAnimating = false;
            _animationBoolRoutine = null;
        }
    }
}
