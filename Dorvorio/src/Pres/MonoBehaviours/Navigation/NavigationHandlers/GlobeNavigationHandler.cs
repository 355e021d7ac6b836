/*
 * Drives the globe camera rig. A root transform yaws for longitude, a tilt transform pitches for
 * latitude, and the camera moves along its local z for zoom. Init must run first: it reads the
 * earth radius from the globe terrain, places the surface root and sizes the glow. LateUpdate then
 * turns mouse or single-touch drags into rotation and tilt, wheel or two-finger input into eased
 * zoom, and Ctrl/Cmd+R into auto-rotation. Transitions from the map view copy position and zoom
 * across. SetCamera and the other movers animate the rig with DOTween, and SetCamera also raises a
 * static IsAnimating flag for four seconds.
 */
using System;
using System.Collections;
using DG.Tweening;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.Container;
using Dorvorio.Pres.Temp;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using JetBrains.Annotations;
using Mapbox.Unity.Map;
using Mapbox.Unity.Utilities;
using Mapbox.Utils;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Navigation.NavigationHandlers
{
    using Input = UnityEngine.Input;

    public class GlobeNavigationHandler : NavigationHandlerBase
    {
        /// <summary>
        /// Extra size of the glow sphere as a fraction of the globe diameter; 0.4 makes the glow
        /// scale 2.8 times the radius in Init.
        /// </summary>
        private        float _globeGlowSize = 0.4f;
        /// <summary>
        /// When true, LateUpdate spins the root about the down axis at _rotationSpeed degrees per
        /// second. It is cleared by a key press made without left Ctrl, flipped by Ctrl/Cmd+R, and
        /// set again five seconds after RotateToPosition.
        /// </summary>
        private bool _autoRotate;

        [Space] [SerializeField] private Transform _globeSurfaceRoot;
        /// <summary>
        /// Static, so the flag is shared by every instance and can be read without a reference to
        /// the handler.
        /// </summary>
        public static bool IsAnimating { get; private set; }
        private Coroutine _animationBoolRoutine;
        public float GlobeRadius { get; private set; }
        protected override float MouseZoomSpeed => 20f;
        protected override float PinchZoomSpeed => 0.5f;
        /// <summary>
        /// Camera local z limits; Zoom() remaps CameraZoom from MapZoomRange into this range, and
        /// ResetCamera remaps back the other way.
        /// </summary>
        private FloatRange ZoomRange => new FloatRange(-3500, -50);

        /// <summary>
        /// Pointer position from the previous frame, or from the latest button press; drag deltas
        /// in LateUpdate are measured against it.
        /// </summary>
        public static Vector2 LAST_MOUSE_POSITION;
        /// <summary>
        /// Converts the camera's world position into a geographic position through the globe
        /// mapping.
        /// </summary>
        public override Vector2d GeoPosition => MapManager.Instance.GlobeWorldToGeoPosition((Camera.transform.position));

        [SerializeField] private GameObject _globeGlowObject;
        private GlobePinPrefab _globePinPrefab;

        public GlobeNavigationHandler Init() {
            InitNavigationHandlerBase();
            LAST_MOUSE_POSITION = Input.mousePosition;
            
            CameraZoom = WorldDefaultZoom;
            TargetAnimatedZoom = CameraZoom;
            // Precondition: the globe map's terrain must implement IGlobeTerrainLayer, otherwise
            // the as-cast yields null and reading EarthRadius throws.
            GlobeRadius = (MapManager.Instance.GlobeMap.Map.Terrain as IGlobeTerrainLayer).EarthRadius;
            _globeSurfaceRoot.localPosition = Vector3.back * GlobeRadius;
            
            // The glow diameter is the globe diameter enlarged by _globeGlowSize, e.g. radius 100
            // gives 100 * 2 * 1.4 = 280.
            _globeGlowObject.transform.localScale = Vector3.one * GlobeRadius * 2 * (1 + _globeGlowSize);
            // Takes the pin prefab from the first PrefabContainer found in the scene, so one must
            // exist before Init is called.
            _globePinPrefab = FindObjectOfType<PrefabContainer>().ModelContainer.GlobePinPrefab;

            return this;
        }
        
        public void AddPin(CustomPinPosition pin) {
            // Each call spawns a new globe pin, and the handler keeps no reference to it.
            var adminGlobePinPrefab = Instantiate(_globePinPrefab);
            adminGlobePinPrefab.Initialize(pin.Name, pin.Position.ToVector2D(), pin.FromScriptableViewModel);
        }

        public override void SetMapSetupAttributes(MapSetup mapSetup) {
            Camera.backgroundColor = ApplicationSettings.Theme.MapStyle.ThemeMapSetup.MapBackgroundColor.Tint(0.8f);
        }

        [UsedImplicitly]
        public void LateUpdate() {
            // Ignores all input until the camera is initialised and while a camera switch is in
            // progress.
            if (!_cameraInitialized || CameraManager.Instance.InCameraSwitchTransition) {
                return;
            }

            if (CameraActive is false) {
                return;
            }
            
            
            // Resetting the reference on press keeps the first drag frame from jumping by pointer
            // movement made while no button was held.
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2)) {
                LAST_MOUSE_POSITION = Input.mousePosition;
            }

            // Pinch state ends once every finger is lifted, which re-enables drag rotation.
            if (Input.touchCount == 0) {
                _isPinchZooming = false;
            }

            if (InputHandler.DraggingMap) {
                
                // && binds tighter than ||, so this means one touch, or left mouse held without
                // right mouse.
                if (Input.touchCount == 1 || Input.GetMouseButton(0) && !Input.GetMouseButton(1)) {
                    // Both rotations are divided by CameraZoom, so the same swipe turns the globe
                    // less at higher zoom values. A drag across the full screen width yaws by
                    // HorizontalRotationSpeed / CameraZoom degrees.
                    if (_isPinchZooming == false) {
                        // horizontal pan
                        RootTr.Rotate(
                            new Vector3(0,
                                (Input.mousePosition.x - LAST_MOUSE_POSITION.x) / Screen.width * HorizontalRotationSpeed / CameraZoom,
                                0));

                        // vertical pan
                        _cameraTilt.Rotate(new Vector3(
                            (LAST_MOUSE_POSITION.y - Input.mousePosition.y) / Screen.height * VerticalRotationSpeed / CameraZoom,
                            0,
                            0));
                        // Euler x comes back in 0..360, so a tilt past the upper limit shows below
                        // 180 and is clamped to CameraTiltRange.To.
                        if (_cameraTilt.localEulerAngles.x > CameraTiltRange.To &&
                            _cameraTilt.localEulerAngles.x < 180)
                            _cameraTilt.localEulerAngles = new Vector3(CameraTiltRange.To,
                                _cameraTilt.localEulerAngles.y, _cameraTilt.localEulerAngles.z);
                        // Negative tilts appear near 360; subtracting 360 (e.g. 350 becomes -10)
                        // lets them be compared with CameraTiltRange.From.
                        if (_cameraTilt.localEulerAngles.x < CameraTiltRange.From
                            || _cameraTilt.localEulerAngles.x - 360f <
                            CameraTiltRange.From && _cameraTilt.localEulerAngles.x > 180) {
                            _cameraTilt.localEulerAngles =
                                new Vector3(CameraTiltRange.From, _cameraTilt.localEulerAngles.y,
                                    _cameraTilt.localEulerAngles.z);
                        }
                    }
                }
            }

            // mouse wheel zoom
            if (InputHandler.IsOverMap && MouseWheelScrolledBy != 0 || Input.touchCount == 2) {
                var prevZoom = CameraZoom;
                var s = UpdateZoom();
                float t = s - prevZoom;
                // The step from UpdateZoom is scaled by |prevZoom / 21 - 1|. At zoom 11 a step of
                // 2 becomes about 0.95, and near 21 the step shrinks toward zero.
                float zoomEased = Mathf.Abs(prevZoom / 21f - 1f);
                CameraZoom = prevZoom + t * zoomEased;


                // Manual zoom overrides any animated zoom that is running.
                if (Mathf.Approximately(CameraZoom, prevZoom) is false) {
                    CancelAnimatedZoom();
                }
            }

            // Eases CameraZoom toward the target each frame; _animatedZoomSpeed carries the
            // SmoothDamp velocity between frames.
            if (CameraZoom != TargetAnimatedZoom) {
                CameraZoom = Mathf.SmoothDamp(CameraZoom, TargetAnimatedZoom, ref _animatedZoomSpeed, AnimatedZoomTime);
            }


            if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1) || Input.GetMouseButtonUp(2)) {
                _panning = false; // might not have actually panned
                
                
            }

            // Key check for Auto rotation
            if (!Input.GetKey(KeyCode.LeftControl) && Input.anyKeyDown) {
                // Any new key press made without left Ctrl held stops auto-rotation; this check
                // runs before the toggle below.
                _autoRotate = false;
            }

            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.R) ||
                Input.GetKey(KeyCode.LeftCommand) && Input.GetKeyDown(KeyCode.R)) {
                _autoRotate = !_autoRotate;
            }

            if (_autoRotate)
                RootTr.Rotate(Vector3.down, _rotationSpeed * Time.deltaTime);

            // Stored after every use in this frame, so the next frame's drag delta covers exactly
            // one frame of movement.
            LAST_MOUSE_POSITION = Input.mousePosition;
            
            // Turns the glow toward the point that mirrors the camera's position through the world
            // origin.
            _globeGlowObject.transform.LookAt(-Camera.transform.position);
        }

        [UsedImplicitly]
        public void Zoom(float deltaZoom) {
            CameraZoom += deltaZoom;
            CancelAnimatedZoom();
        }

        [UsedImplicitly]
        public override void ZoomAnimated(float deltaZoom) {
            // Only moves the target; SmoothDamp in LateUpdate carries CameraZoom there over the
            // following frames.
            TargetAnimatedZoom += deltaZoom;
        }

        public override void AutoPanMap() {
        }

        public void ToggleRotation(bool rotate) {
            _autoRotate = rotate;
        }

        public override void ZoomToRectAnimated(Rect pos) {
            // SetCamera ignores the position, so the rect's centre is turned into the rotation and
            // tilt that SetPosition(latLong) would give.
            var latLong = MapManager.Instance.WorldToGeoPosition(pos.center.ToVector3xz());
            SetCamera(pos.position.ToVector3xz(), (float)(-90 - latLong.y), (float)latLong.x, 5);
        }

        protected override void Zoom() {
            // Maps CameraZoom from the map's zoom range to a camera z distance and tweens the
            // camera there over 4 seconds.
            var t = MathHelper.RemapFloatRange(MapZoomRange, ZoomRange, CameraZoom);
            CameraTr.DOLocalMoveZ(t, 4);
        }

        private void SetZoomInstantly(float zoomLevel) {
            // Setting both values keeps SmoothDamp in LateUpdate from pulling the zoom back toward
            // an old target.
            CameraZoom = zoomLevel;
            TargetAnimatedZoom = zoomLevel;
        }


        public override void TransitionEnter(NavigationHandlerBase fromCam, float transitionTime) {
            var previousViewType = fromCam.ViewType;
            // Coming from the flat map, the globe jumps without a tween (transition 0) to the
            // map's current lat/lon and converts its zoom. Utm and Globe sources leave the globe
            // as it was.
            switch (previousViewType) {
                case ViewType.Map:
                    SetPosition(MapManager.Instance.CurrentLatLon, 0);
                    var newZoomLevel = CameraManager.Instance.MapToGlobeZoom();
                    
                    SetZoomInstantly(newZoomLevel);
                    break;
                case ViewType.Utm:
                    break;
                case ViewType.Globe:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(previousViewType), previousViewType, null);
            }
        }


        public override void TransitionExit(NavigationHandlerBase toCam, float transitionTime) {
            var newViewType = toCam.ViewType;

            // Recorded before the switch, so the next view can read this handler's last zoom
            // through ZoomOnViewExit.
            ZoomOnViewExit = CameraZoom;

            switch (newViewType) {
                case ViewType.Map:
                    // Animates toward the globe equivalent of the target handler's last recorded
                    // zoom over the transition time.
                    var zoomLevelOff = CameraManager.Instance.MapToGlobeZoom(toCam.ZoomOnViewExit);
                    ZoomAnimated(zoomLevelOff, transitionTime);
                    break;
                case ViewType.Utm:
                    break;
                case ViewType.Globe:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(newViewType), newViewType, null);
            }
        }


        public void SetPosition(Vector2d latLong) {
            SetPosition(latLong, 4);
        }

        public void SetPosition(Vector2d latLong, float transition) {
            // Longitude becomes a yaw of -90 - lon, so lon 0 gives -90 degrees and lon 30 gives
            // -120; latitude becomes the tilt directly.
            SetRotation((float)(-90 - latLong.y), transition);
            SetTilt((float)latLong.x, transition);
        }

        public override void SetPosition(Vector3 position, float transition) {
        }

        public override void SetRotation(float rotation, float transition) {
            // A transition of 0 sets the angle at once; otherwise DOTween rotates over that many
            // seconds using _easeMode.
            if (transition != 0) {
                RootTr.DORotate(Vector3.up * rotation, transition)
                    .SetEase(_easeMode);
            }
            else
                RootTr.eulerAngles = Vector3.up * rotation;
        }

        public override void SetTilt(float tilt, float transition) {
            if (transition != 0) {
                _cameraTilt.DOLocalRotate(Vector3.right * tilt, transition)
                    .SetEase(_easeMode);
            }
            else
                _cameraTilt.localEulerAngles = Vector3.right * tilt;
        }

        public override void SetCamera(Vector3 position, float rotation, float tilt, float zoom, float transition) {
            // Restarts the four-second IsAnimating window, so overlapping calls keep the flag true
            // until four seconds after the last one.
            if (_animationBoolRoutine != null) {
                StopCoroutine(_animationBoolRoutine);
            }
            _animationBoolRoutine = StartCoroutine(AnimationBool());
            SetRotation(rotation, transition);
            SetTilt(tilt, transition);
            // Zoom is not tweened here; LateUpdate eases CameraZoom toward this target.
            TargetAnimatedZoom = zoom;
        }

        /// <summary>
        /// IsAnimating goes true on each new call and false 4 seconds later. Each SetCamera call
        /// replaces the previous coroutine of this kind.
        /// </summary>
        private IEnumerator AnimationBool() {
            
            IsAnimating = true;
            yield return new WaitForSeconds(4);
            IsAnimating = false;
            _animationBoolRoutine = null;
        }
        

        /// <summary>
        /// Started by name from RotateToPosition, so StopCoroutine with the same string can cancel
        /// a pending countdown.
        /// </summary>
        IEnumerator RotationTimer() {
            yield return new WaitForSeconds(5);
            _autoRotate = true;
        }

        /// <summary>
        /// Over one second, moves the root to pos, tilts straight down at 90 degrees, sets camera z
        /// to -zoomLevel and clears this object's rotation. CameraZoom and its target are not
        /// updated.
        /// </summary>
        public void GoToTopDownView(Vector3 pos, float zoomLevel) {
            RootTr.DOLocalMove(pos, 1);
            _cameraTilt.DOLocalRotate(new Vector3(90, 0, 0), 1);
            CameraTr.DOLocalMoveZ(-zoomLevel, 1);
            transform.DOLocalRotate(new Vector3(0, 0, 0), 1);
        }

        public override void ResetCamera() {
            // Kills every running DOTween tween without completing it, not only this rig's tweens.
            DOTween.KillAll(false);

            // Keeps only this object's yaw, so the root returns to that heading while tilt and
            // position reset.
            var yRotation = new Vector3(0, transform.localEulerAngles.y, 0);

            RootTr.DOLocalRotate(yRotation, 4);
            RootTr.DOLocalMove(Vector3.zero, 4);
            _cameraTilt.DOLocalRotate(Vector3.zero, 4);
            CameraTr.DOLocalMoveZ(-2500, 4);

            // Converts the fixed camera distance -2500 back into map zoom units, so the stored
            // zoom matches where the camera ends up.
            CameraZoom = MathHelper.RemapFloatRange(ZoomRange, MapZoomRange, -2500);
            TargetAnimatedZoom = CameraZoom;
        }

        public override float GetEntryZoom() {
            return 1;
        }


        protected override float DefaultCameraRotation => CameraRotation;

        protected override float DefaultCameraTilt => CameraTilt;

        public override ViewType ViewType => ViewType.Globe;

        public void RotateToPosition(double lat, double lon)
        {
            var earthRadius = MapManager.Instance.GlobeMap.Map.Terrain as IGlobeTerrainLayer;
            var pos = Conversions.GeoToWorldGlobePosition(new Vector2d(lat, lon), earthRadius.EarthRadius);

            // Same mapping as SetPosition (yaw -90 - lon, tilt lat), but run over 4 seconds with
            // the root recentred.
            var newPos = new Vector3(0, (float)(-90 - lon), 0);
            var newPosZ = new Vector3((float)lat, 0, 0);
            
            DG.Tweening.DOTween.KillAll(false);
            
            RootTr.DOLocalRotate(newPos, 4);
            RootTr.DOLocalMove(Vector3.zero, 4);
            _cameraTilt.DOLocalRotate(newPosZ, 4);
            
            // Restarts the five-second countdown after which auto-rotation resumes.
            StopCoroutine("RotationTimer");
            StartCoroutine("RotationTimer");
        }

        public void ZoomInToTransform(Transform zoomTarget, float speed) {
            // Levels the tilt, moves the camera to z -40 and copies the target's world rotation
            // onto the root, all over speed seconds.
            _cameraTilt.DOLocalRotate(Vector3.zero, speed);
            CameraTr.DOLocalMoveZ(-40, speed);
            RootTr.DOLocalRotate(zoomTarget.eulerAngles, speed);
        }
    }
}
