/*
 * Drives the top-down orthographic map camera. A zoom level becomes an orthographic size that
 * halves with each level, and the camera is panned, zoomed and kept inside the map's world bounds.
 * Init must run first, because it subscribes Zoom to the shared zoom event and sets the flag that
 * Update and LateUpdate check. Each LateUpdate, while this handler is the active camera, applies
 * wheel or pinch zoom around the cursor and eases CameraZoom toward TargetAnimatedZoom, or
 * auto-pans instead. Update watches the camera's pose and size and, on any change, runs a short
 * coroutine that nudges this transform up and back down. Animated moves are DOTween tweens on the
 * root transform, and ConstrictToEdges pulls the view back inside the map.
 */
using System.Collections;
using DG.Tweening;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Mapbox.Utils;
using JetBrains.Annotations;
using UnityEngine;
using VectorExtensions = Dorvorio.Pres.Utils.VectorExtensions;

namespace Dorvorio.Pres.MonoBehaviours.Navigation.NavigationHandlers
{
    public class MapNavigationHandler : NavigationHandlerBase
    {
        #region Static
        /// <summary>
        /// Orthographic size at zoom level 1, which both Zoom and OrthographicSizeToZoom scale
        /// from; each level halves it, so zoom 6 gives 1000 / 32 = 31.25.
        /// </summary>
        private static float _maxOrthoSize = 1000f;
        #endregion

        #region Working variables
        /// <summary>
        /// Camera position, Euler angles and orthographic size from the previous Update check,
        /// which Update compares against to set Changed.
        /// </summary>
        private Vector3 _lastCameraPosition;
        private Vector3 _lastCameraAngle;
        private float _lastCameraSize;
        /// <summary>
        /// Set while ForceUpdateMap runs, so ForceUpdateMapboxFix starts at most one nudge sequence
        /// at a time.
        /// </summary>
        private bool _refreshMapActve = false;
        #endregion

        #region Properties
        /// <summary>
        /// Zoom levels per unit of the "Mouse ScrollWheel" axis: a wheel reading of 0.1 raises the
        /// zoom by 0.15 in UpdateZoom.
        /// </summary>
        protected override float MouseZoomSpeed => 1.5f;

        /// <summary>
        /// Zoom levels per pixel of change in the distance between two fingers: spreading them 40
        /// pixels further apart raises the zoom by 2.
        /// </summary>
        protected override float PinchZoomSpeed => .05f;

        /// <summary>
        /// Converts the root's local position into latitude and longitude through the map manager.
        /// </summary>
        public override Vector2d GeoPosition => MapManager.Instance.WorldToGeoPosition(Position);

        public override ViewType ViewType => ViewType.Map;
        #endregion

        #region Variables
        /// <summary>
        /// True for the frame in which Update found the camera's position, angles or orthographic
        /// size different from the previous check.
        /// </summary>
        public bool Changed { get; private set; }
        // Zoom settings
        private const float RectZoomPadding = 1f;
        /// <summary>
        /// Scales the larger side of the rectangle in ZoomToRectAnimated; larger values leave more
        /// room around it and give a lower zoom.
        /// </summary>
        public float ZoomPaddingMultiplier = 3f;

        /// <summary>
        /// Cap for the zoom chosen by ZoomToRectAnimated. A zero-size rectangle gives an
        /// orthographic size of 0 and an infinite zoom, which this cap turns into level 12.
        /// </summary>
        private const float MaxRectZoomLevel = 12f;
        #endregion

        #region Functions
        #region Init
        /// <summary>
        /// Runs the base initialization, which subscribes Zoom and enables Update and LateUpdate,
        /// and returns this handler typed as MapNavigationHandler.
        /// </summary>
        public MapNavigationHandler Init()
        {
            return (MapNavigationHandler)InitNavigationHandlerBase();
        }
        #endregion
        /// <summary>
        /// Only the camera's background color is taken from the map setup.
        /// </summary>
        public override void SetMapSetupAttributes(MapSetup mapSetup)
        {
            Camera.backgroundColor = mapSetup.MapBackgroundColor;
        }
        #region Move operations
        //Position operations
        public void RepositionCameraInstantly(Vector3 position)
        {
            // Keeps the current zoom; the private overload also resets the zoom target to it.
            RepositionCameraInstantly(position, CameraZoom);
        }

        private void RepositionCameraInstantly(Vector3 position, float zoom)
        {
            // A position with any NaN component is replaced before it reaches the transform.
            Position = CorrectedPosition(position);
            CameraZoom = zoom;

            TargetAnimatedZoom = zoom; // now cancelling any active animated zoom
        }
        /// <summary>
        /// Returns Vector3.one for any position with a NaN component, otherwise the position
        /// unchanged.
        /// </summary>
        private static Vector3 CorrectedPosition(Vector3 position)
        {
            return position.HasAnyNaNValue() ? Vector3.one : position;
        }

        public void RepositionCameraAnimated(Vector3 position)
        {
            RepositionCameraAnimated(position, CameraZoom);
        }
        public void RepositionCameraAnimated(Vector3 position, float zoom, bool uiRelative = true)
        {
            // Uses a tween duration of 2 seconds.
            RepositionCameraAnimated(position, zoom, 2, uiRelative);
        }
        /// <summary>
        /// The speed parameter is the DOTween duration in seconds for both the move and the zoom.
        /// With uiRelative, the target is offset by the gap between the world positions of the
        /// current lat/lon and the UI-relative map center. That gap is measured while CameraZoom is
        /// briefly set to the target zoom, so it matches the scale the camera will end at.
        /// </summary>
        private void RepositionCameraAnimated(Vector3 position, float zoom, float speed, bool uiRelative = true)
        {
            Vector3 correctedPosition = position;

            if (uiRelative)
            {
                var prevZoom = CameraZoom;
                // Setting CameraZoom fires the shared zoom event, so the camera's orthographic
                // size follows before the conversions below run, and again when the old zoom is
                // restored.
                CameraZoom = zoom;
                
                var sceneCenterPosition = MapManager.Instance.GeoToWorldPosition(MapManager.Instance.GetUiRelativeMapCenter());
                var diff = MapManager.Instance.GeoToWorldPosition(MapManager.Instance.CurrentLatLon) - sceneCenterPosition;
                
                //Unapply zoom
                CameraZoom = prevZoom;
                correctedPosition += diff;
            }

            // Stores the pan tween in the cached field, so IsMoving and CancelAnimatedNavigation
            // see this move.
            _cameraPanTweener = RootTr.DOMove(correctedPosition, speed);

            ZoomAnimated(zoom, speed);
            ConstrictToEdges();
        }
        #endregion

        #region Camera operations
        /// <summary>
        /// Places this camera to match the handler being left. From UTM, the camera manager
        /// supplies the map position, applied by a zero-length tween. From the globe, the globe's
        /// geo position is converted to world space and applied instantly, at the zoom this handler
        /// had when it last exited. Map and Wellbore sources leave the camera as it is, and any
        /// other view type throws.
        /// </summary>
        public override void TransitionEnter(NavigationHandlerBase fromCam, float transitionTime)
        {
            ViewType previousViewType = fromCam.ViewType;

            switch (previousViewType)
            {
                case ViewType.Utm:
                    SetPosition(CameraManager.Instance.GetMapPosFromUtmPos(), 0);
                    break;
                case ViewType.Globe:
                    Vector2d curGeoPos = CameraManager.Instance.GlobeCamera.GeoPosition;
                    var s = MapManager.Instance.GeoToWorldPosition(curGeoPos);
                    RepositionCameraInstantly(s, ZoomOnViewExit);
                    break;
                case ViewType.Map:
                case ViewType.Wellbore:
                    return;
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(previousViewType), previousViewType, null);
            }
        }

        /// <summary>
        /// Records the zoom so a later entry from the globe can restore it. When heading to the
        /// globe, the zoom is tweened over the transition time down to at most 4, so 9 becomes 4
        /// and 3 stays 3.
        /// </summary>
        public override void TransitionExit(NavigationHandlerBase toCam, float transitionTime)
        {
            ViewType curViewType = toCam.ViewType;
            ZoomOnViewExit = CameraZoom;
            switch (curViewType)
            {
                case ViewType.Globe:
                    ZoomAnimated(Mathf.Min(4f, CameraZoom), transitionTime);
                    break;
                case ViewType.Map:
                case ViewType.Utm:
                case ViewType.Wellbore:
                    return;
                default:
                    throw new System.ArgumentOutOfRangeException("newViewType", curViewType, null);
            }
        }

        #endregion

        #region Transform operations
        //Must not be called on dependent camera is not currently rendering
        public override void SetPosition(Vector3 position, float transition)
        {
            // Kills any running pan tween first, so two pan tweens do not drive the root at once.
            if (_cameraPanTweener != null)
                _cameraPanTweener.Kill();
            _cameraPanTweener = RootTr.DOMove(position, transition).SetEase(EaseMode);
        }

        /// <summary>
        /// Rotation requests are ignored by this handler, and SetTilt below does the same with
        /// tilt.
        /// </summary>
        public override void SetRotation(float rotation, float transition)
        {
        }

        public override void SetTilt(float tilt, float transition)
        {
        }

        /// <summary>
        /// Rotation and tilt are ignored. The position is tweened, while the zoom is left to
        /// LateUpdate's SmoothDamp easing, with the transition as its smoothing time.
        /// </summary>
        public override void SetCamera(Vector3 position, float rotation, float tilt, float zoom, float transition)
        {
            SetPosition(position, transition);

            AnimatedZoomTime = transition;
            TargetAnimatedZoom = zoom;
        }
        #endregion

        #region Zoom
        /// <summary>
        /// Applies the step at once, clamped to the zoom range, and drops any eased target so
        /// LateUpdate does not pull the zoom back.
        /// </summary>
        [UsedImplicitly]
        public void Zoom(float deltaZoom)
        {
            CameraZoom += deltaZoom;
            CancelAnimatedZoom();
        }

        /// <summary>
        /// Adds to the eased target, clamped to the zoom range, so repeated calls accumulate and
        /// LateUpdate eases toward the sum.
        /// </summary>
        [UsedImplicitly]
        public override void ZoomAnimated(float deltaZoom)
        {
            TargetAnimatedZoom += deltaZoom;
        }

        /// <summary>
        /// Centers on a rectangle given in world x/z and picks a zoom that fits its padded larger
        /// side into the UI's empty space. The ratio of that space's smallest side to the main
        /// canvas's smallest side raises the orthographic size, so the rectangle fits the smaller
        /// free area.
        /// </summary>
        public override void ZoomToRectAnimated(Rect rect)
        {
            Camera camera = Camera;
            Rect mainCanvasRect = ((RectTransform)UiManager.Instance.Canvases.MainCanvas.transform).rect;
            Rect uiSpaceRect = UiManager.Instance.Canvases.MainCanvas.UiEmptySpace.RectTr.rect;
            float canvasSmallestSide = Mathf.Min(mainCanvasRect.width, mainCanvasRect.height);
            float uiSpaceSmallestSize = Mathf.Min(uiSpaceRect.width, uiSpaceRect.height);
            // Abs allows rectangles with negative width or height.
            float rectLargestSize = Mathf.Max(Mathf.Abs(rect.width), Mathf.Abs(rect.height)) * ZoomPaddingMultiplier;

            float ratio = uiSpaceSmallestSize / canvasSmallestSide;
            // The factors 2 and 0.5 cancel. Example: a largest side of 30, multiplier 3, aspect
            // 1.5 and ratio 0.8 give 90 / 1.5 / 0.8 = 75.
            float orthographicSize = rectLargestSize / (camera.aspect) / ratio * 2f * .5f;
            // Continuing the example, 75 gives log2(1000 / 75) + 1, about 4.74, under the cap of
            // 12.
            float zoom = Mathf.Min(OrthographicSizeToZoom(orthographicSize), MaxRectZoomLevel);
            
            Vector2 center = rect.center;
            // The camera keeps its height; the rectangle's y axis is world z.
            Vector3 target = new Vector3(center.x, Position.y, center.y);

            RepositionCameraAnimated(target, zoom);
        }

        /// <summary>
        /// Inverse of the size formula in Zoom: each halving of the size adds one level, so 1000
        /// gives 1 and 125 gives 4.
        /// </summary>
        public float OrthographicSizeToZoom(float orthoSize)
        {
            return Mathf.Log(_maxOrthoSize / orthoSize, 2) + 1;
        }

        #endregion

        #endregion

        #region Events
        /// <summary>
        /// Does nothing before Init. On any difference from the stored pose or size, it stores the
        /// new values and requests the map nudge.
        /// </summary>
        [UsedImplicitly]
        private void Update()
        {
            if (!_cameraInitialized)
                return;
            var position = Camera.transform.position;
            var angle = Camera.transform.eulerAngles;
            float size = Camera.orthographicSize;
            Changed = (_lastCameraPosition != position ||
                      _lastCameraAngle != angle ||
                      _lastCameraSize != size);
            if (Changed)
            {
                _lastCameraPosition = position;
                _lastCameraAngle = angle;
                _lastCameraSize = size;
                ForceUpdateMapboxFix();
            }
        }
        /// <summary>
        /// Only the active camera, outside a camera switch transition, handles input here. Unless
        /// auto-panning is on, a wheel scroll or a two-finger touch over the map zooms about the
        /// cursor. The world point under the cursor is sampled before and after the zoom, and the
        /// map is panned by the difference so that point stays under the cursor.
        /// </summary>
        [UsedImplicitly]
        private void LateUpdate()
        {
            if (!_cameraInitialized)
                return;
            if (CameraActive)
            {
                if (!CameraManager.Instance.UseAutoPanning)
                {
                    if (MouseWheelScrolledBy != 0 || UnityEngine.Input.touchCount == 2)
                    {
                        if (Input.InputHandler.MouseSpace == Input.InputHandler.Space.OverMap)
                        {
                            // If the cursor hit (10, 0, 10) before zooming in and (8, 0, 8) after,
                            // panning by (2, 0, 2) puts (10, 0, 10) back under it.
                            Vector3 oldWorldMousePos = MapManager.Instance.ScreenRayToWorldPosition(UnityEngine.Input.mousePosition);
                            var prevZoom = CameraZoom;
                            // The setter fires the shared zoom event, which updates the
                            // orthographic size at once, so the second ray already sees the new
                            // scale.
                            CameraZoom = UpdateZoom();
                            // A real zoom change cancels eased zooming, so wheel or pinch input is
                            // not overridden.
                            if (!Mathf.Approximately(CameraZoom, prevZoom))
                                CancelAnimatedZoom();
                            var newWorldMousePos =
                                MapManager.Instance.ScreenRayToWorldPosition(UnityEngine.Input.mousePosition);
                            PanMap(oldWorldMousePos - newWorldMousePos);
                        }
                    }
                    // The zoom is eased toward the target until it is approximately reached, then
                    // the target is synced to the current zoom.
                    if (!Mathf.Approximately(CameraZoom, TargetAnimatedZoom))
                        CameraZoom = Mathf.SmoothDamp(CameraZoom, TargetAnimatedZoom, ref _animatedZoomSpeed,
                            AnimatedZoomTime);
                    else
                        CancelAnimatedZoom();
                }
                else
                    AutoPanMap();
            }
        }
        /// <summary>
        /// Turns CameraZoom into an orthographic size of 1000 / 2^(zoom - 1), capped at 1000; zoom
        /// 3 gives 250. A zoom of 0 or below leaves the current size.
        /// </summary>
        protected override void Zoom()
        {
            float orthoSize = CameraZoom <= 0 ? Camera.orthographicSize : Mathf.Min(_maxOrthoSize / Mathf.Pow(2, CameraZoom - 1), _maxOrthoSize);
            Camera.orthographicSize = orthoSize;
        }
        #endregion

        #region Helper functions
        /// <summary>
        /// Starts the nudge coroutine on the input handler's instance, unless one is already
        /// running.
        /// </summary>
        public void ForceUpdateMapboxFix()
        {
            if (!_refreshMapActve)
            {
                Input.InputHandler.Instance.StartCoroutine(ForceUpdateMap());
            }
        }
        /// <summary>
        /// Moves this transform one unit up after the end of the frame, back down after the next,
        /// then waits three more frames before clearing the guard. The nudge moves the root, which
        /// Update may see as another change; because the guard is still set, that does not start a
        /// new cycle.
        /// </summary>
        private IEnumerator ForceUpdateMap()
        {
            _refreshMapActve = true;
            yield return new WaitForEndOfFrame();
            transform.Translate(Vector3.up);
            yield return new WaitForEndOfFrame();
            transform.Translate(Vector3.down);
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            _refreshMapActve = false;
        }
        /// <summary>
        /// A zero distance does nothing, not even cancel the eased zoom. Otherwise the eased zoom
        /// is cancelled and, only while this is the active camera, the root is translated in its
        /// own local axes and kept inside the map bounds.
        /// </summary>
        public void PanMap(Vector3 worldDistance)
        {
            if (worldDistance != Vector3.zero)
            {
                CancelAnimatedZoom();
                if (CameraActive)
                {
                    RootTr.Translate(worldDistance);
                    ConstrictToEdges();
                }
            }
        }
        /// <summary>
        /// Maps the auto-pan direction onto x/z and scales it by 0.02 times the orthographic size,
        /// so the on-screen speed does not change with zoom. At size 31.25, a direction of (1, 0)
        /// moves 0.625 units per call.
        /// </summary>
        public override void AutoPanMap()
        {
            Vector2 pos = CameraManager.Instance.AutoPanDirection;
            Vector3 vector3 = new Vector3(pos.x, 0, pos.y);
            PanMap(vector3 * .02f * Camera.orthographicSize);
        }

        /// <summary>
        /// Animates back to the map center at the lowest zoom of the current range, with the
        /// UI-relative offset.
        /// </summary>
        public override void ResetCamera()
        {
            RepositionCameraAnimated(MapManager.Instance.MapCenterAsUnityCoordinate, CameraZoomRange.From);
        }
        
        protected override float DefaultCameraRotation => 0;
        protected override float DefaultCameraTilt => 0;
        /// <summary>
        /// The entry zoom is the current zoom.
        /// </summary>
        public override float GetEntryZoom()
        {
            return CameraZoom;
        }
        /// <summary>
        /// Orthographic size is half the view height, so the half extents are (aspect × size,
        /// size), grown by half with withMargin. With aspect 2 and size 10 at camera (x, z), the
        /// rect starts at (x - 20, z - 10) and measures 40 by 20.
        /// </summary>
        public Rect GetCameraRect(bool withMargin = false)
        {
            Vector2 dims = new Vector2(Camera.aspect, 1) * Camera.orthographicSize * (withMargin ? 1.5f : 1f);
            var transform = Camera.transform;
            var position = transform.position;
            Vector2 pos = new Vector2(position.x, position.z);
            return new Rect(pos - dims, dims * 2);
        }

        /// <summary>
        /// If the view is wider or taller than the map, no shift can fit it, so the camera is
        /// centered on the map. Otherwise each axis is pushed back by its overshoot: a view bottom
        /// at -5 against a map bottom of 0 gives a displacement of -5 and moves the camera 5 units
        /// along +z.
        /// </summary>
        private void ConstrictToEdges()
        {
            RectBounds instanceBounds = MapTools.GetCameraEdges(Camera);
            RectBounds mapBounds = MapManager.Instance.WorldBounds;

            if (instanceBounds.Width > mapBounds.Width ||
                instanceBounds.Height > mapBounds.Height)
            {
                Position = MapManager.Instance.MapCenterAsUnityCoordinate;
                return;
            }

            if (instanceBounds.Bottom < mapBounds.Bottom)
            {
                float displacement = instanceBounds.Bottom - mapBounds.Bottom;
                Position += new Vector3(0, 0, -displacement);
            }
            else if (instanceBounds.Top > mapBounds.Top)
            {
                float displacement = instanceBounds.Top - mapBounds.Top;
                Position += new Vector3(0, 0, -displacement);
            }

            if (instanceBounds.Left < mapBounds.Left)
            {
                float displacement = instanceBounds.Left - mapBounds.Left;
                Position += new Vector3(-displacement, 0, 0);
            }
            else if(instanceBounds.Right > mapBounds.Right)
            {
                float displacement = instanceBounds.Right - mapBounds.Right;
                Position += new Vector3(-displacement, 0, 0);
            }
        }
        #endregion
    }
}
