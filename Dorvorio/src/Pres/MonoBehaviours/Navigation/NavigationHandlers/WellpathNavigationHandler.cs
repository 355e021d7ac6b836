/*
 * Drives the well view's orbit camera and keeps one WellpathViewer per wellbore shown.
 * SetWellbores and AddWellbore update the active list, then UpdateViewers creates and destroys
 * viewers under one root object, then OnWellboresChanged fires. Each LateUpdate turns a left drag
 * into yaw on the root and a clamped pitch on the tilt transform, adds wheel steps to the target
 * zoom and smooths the current zoom toward it. Camera placement centres on the wells'
 * latitude/longitude box converted to UTM, jumping or tweening with DOTween.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.ApplicationSettings.WellView;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView;
using Dorvorio.Pres.Utils;
using JetBrains.Annotations;
using Mapbox.Utils;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Navigation.NavigationHandlers
{
    using Input = UnityEngine.Input;
using Dorvorio.Pres.Theme;
using Mapbox.Unity.Utilities;

    /// <summary>
    /// Camera of the well view. It orbits (left drag), tilts and zooms (wheel) around the
    /// wellbores shown, in the UTM scene (x easting, z northing, metres scaled by
    /// ContentManager.UtmScaleFactor). Entering the view centres it on the wells.
    /// </summary>
    public class WellpathNavigationHandler : NavigationHandlerBase
    {
        /// <summary>
        /// UI state of the well view shared with other views, such as which well the pointer is
        /// over (-1 for none).
        /// </summary>
        public class WellViewUiController
        {
            public int HoveredWellIndex { get; set; } = -1;
        }

        private const float ZoomDistance = 20f;

        /// <summary>
        /// Kept in the order wellbores were added, with no nulls or duplicates.
        /// </summary>
        private readonly List<Wellbore> _activeWellbores = new List<Wellbore>();
        /// <summary>
        /// Its keys match _activeWellbores once UpdateViewers has run.
        /// </summary>
        private readonly Dictionary<Wellbore, WellpathViewer> _viewers = new Dictionary<Wellbore, WellpathViewer>();
        private Transform _viewersRoot;
        private WellViewPreferences _preferences = WellViewPreferences.Default;

        protected override float MouseZoomSpeed => 1;
        protected override float PinchZoomSpeed => 0.05f;
        protected override float DefaultCameraRotation => 0f;
        protected override float DefaultCameraTilt => 30f;
        public override ViewType ViewType => ViewType.Wellbore;
        /// <summary>
        /// Centre of the wells' box, which is 0,0 without wells.
        /// </summary>
        public override Vector2d GeoPosition => GetWellsArea().Center;

        public IEnumerable<Wellbore> ActiveWellbores => _activeWellbores;
        public WellViewUiController UiController { get; } = new WellViewUiController();
        public Action OnWellboresChanged;

        public WellpathNavigationHandler Init()
        {
            InitNavigationHandlerBase();
            // Zoom starts at the map default with no animation pending.
            CameraZoom = MapDefaultZoom;
            TargetAnimatedZoom = CameraZoom;
            // The root has no parent, so rotating the camera root does not move the viewers.
            _viewersRoot = new GameObject("WellView").transform;
            return this;
        }

        public void AddWellbore(Wellbore wellbore)
        {
            // Null and duplicate wellbores are ignored without raising OnWellboresChanged.
            if (wellbore == null || _activeWellbores.Contains(wellbore))
                return;
            _activeWellbores.Add(wellbore);
            UpdateViewers();
            OnWellboresChanged?.Invoke();
        }

        public void SetWellbores(Wellbore[] wellBores)
        {
            _activeWellbores.Clear();
            // Nulls are dropped and each wellbore is kept once.
            _activeWellbores.AddRange(wellBores.Where(w => w != null).Distinct());
            UpdateViewers();
            OnWellboresChanged?.Invoke();
        }

        /// <summary>
        /// A viewer for each wellbore shown; those of wellbores no longer shown are destroyed.
        /// </summary>
        private void UpdateViewers()
        {
            // ToArray snapshots the stale keys so the dictionary can be changed inside the loop.
            foreach (var wellbore in _viewers.Keys.Except(_activeWellbores).ToArray())
            {
                Destroy(_viewers[wellbore].gameObject);
                _viewers.Remove(wellbore);
            }

            // The loop enumerates the list, not the dictionary, so adding viewers inside it is
            // allowed.
            foreach (var wellbore in _activeWellbores.Where(w => !_viewers.ContainsKey(w)))
            {
                var viewer = new GameObject().AddComponent<WellpathViewer>();
                viewer.transform.SetParent(_viewersRoot);
                _viewers[wellbore] = viewer.Init(wellbore);
            }
        }

        /// <summary>
        /// Wells not loaded on the map are left out.
        /// </summary>
        public void SetWellbores(MapObjectIdentifier[] wellBores)
        {
            // The as-cast turns identifiers whose reference is not a Wellbore into null, which
            // SetWellbores drops.
            SetWellbores(wellBores.Select(i => i.Reference as Wellbore).ToArray());
        }

        public void SetWellbores(WellViewPreferences preferences, MapObjectIdentifier[] wellBores)
        {
            // Null arguments fall back to the default preferences and an empty list, which clears
            // the view.
            _preferences = preferences ?? WellViewPreferences.Default;
            SetWellbores(wellBores ?? Array.Empty<MapObjectIdentifier>());
        }

        /// <summary>
        /// The preferences last applied, with the wells shown now.
        /// </summary>
        public WellViewPreferences GetCurrentPreferences(bool fullBuild)
        {
            // Writes into the stored preferences object and returns that same instance.
            _preferences.WellboreIdentifiers = _activeWellbores.Select(w => new MapObjectIdentifier(w)).ToArray();
            _preferences.FullViewBuild = fullBuild;
            return _preferences;
        }

        /// <summary>
        /// The latitude/longitude rectangle around the wells shown (x latitude, y longitude);
        /// empty at 0,0 without wells.
        /// </summary>
        public RectD GetWellsArea()
        {
            if (_activeWellbores.Count == 0)
                return new RectD(Vector2d.zero, Vector2d.zero);

            // Each well adds one point, its bounding box's latitude/longitude coordinate. Wells at
            // (60,2) and (61,4) give origin (60,2) and size (1,2); a single well gives size zero.
            var positions = _activeWellbores.Select(w => w.BoundingBox.LatLonCoordinate.ToVector2D()).ToArray();
            var min = new Vector2d(positions.Min(p => p.x), positions.Min(p => p.y));
            var max = new Vector2d(positions.Max(p => p.x), positions.Max(p => p.y));
            return new RectD(min, max - min);
        }

        public override void SetMapSetupAttributes(MapSetup mapSetup)
        {
            Camera.backgroundColor = mapSetup.MapBackgroundColor;
        }

        [UsedImplicitly]
        public void LateUpdate()
        {
            // Nothing moves until the base has set the camera up, or while CameraActive is false.
            if (!_cameraInitialized || !CameraActive) return;

            if (InputHandler.DraggingMap && Input.GetMouseButton(0))
            {
                // Movement is taken as a fraction of the screen size, so a drag across the full
                // width turns by _horizontalRotationSpeed degrees at any resolution.
                var deltaX = InputHandler.MouseMoveDelta.x / Screen.width * _horizontalRotationSpeed;
                var deltaY = InputHandler.MouseMoveDelta.y / Screen.height * _verticalRotationSpeed;
                RootTr.Rotate(new Vector3(0, deltaX, 0));
                // localEulerAngles reports 0..360, so angles above 180 become negative before
                // clamping: 350 becomes -10.
                var currentTilt = _cameraTilt.localEulerAngles.x > 180f ? _cameraTilt.localEulerAngles.x - 360f : _cameraTilt.localEulerAngles.x;
                var tilt = Mathf.Clamp(currentTilt + deltaY,
                    CameraTiltRange.From, CameraTiltRange.To);
                _cameraTilt.localEulerAngles = Vector3.right * tilt;
            }

            // A positive wheel step lowers the target zoom, bringing the camera closer.
            if (InputHandler.IsOverMap && MouseWheelScrolledBy != 0)
                ZoomAnimated(-MouseWheelScrolledBy * MouseZoomSpeed);

            // SmoothDamp eases toward the target over about AnimatedZoomTime, keeping its velocity
            // in _animatedZoomSpeed between frames.
            if (CameraZoom != TargetAnimatedZoom)
                CameraZoom = Mathf.SmoothDamp(CameraZoom, TargetAnimatedZoom, ref _animatedZoomSpeed, AnimatedZoomTime);
        }

        /// <summary>
        /// The camera sits ZoomDistance per zoom step behind the pivot.
        /// </summary>
        protected override void Zoom()
        {
            if (Camera == null) return;
            // Zoom 3 puts the camera 60 units back along the pivot's local z axis.
            CameraTr.localPosition = new Vector3(0, 0, -CameraZoom * ZoomDistance);
        }

        public override void ZoomAnimated(float zoom)
        {
            // Only moves the target; LateUpdate eases the current zoom toward it.
            TargetAnimatedZoom += zoom;
        }

        public override void ZoomToRectAnimated(Rect pos)
        {
            // Only the rectangle's centre is used; rotation and zoom stay, and the tilt goes back
            // to the default.
            SetCamera(pos.center.ToVector3xz(), CameraRotation, DefaultCameraTilt, CameraZoom);
        }

        public override void AutoPanMap()
        {
        }

        public override void ResetCamera()
        {
            // Returns to the wells' centre with default rotation, tilt and zoom over one second.
            SetCamera(GetWellsCenterUtm(), DefaultCameraRotation, DefaultCameraTilt, MapDefaultZoom, 1f);
        }

        public override float GetEntryZoom()
        {
            return MapDefaultZoom;
        }

        public override void TransitionEnter(NavigationHandlerBase fromCam, float transitionTime)
        {
            // Recentres on the wells but keeps the current zoom.
            SetCamera(GetWellsCenterUtm(), DefaultCameraRotation, DefaultCameraTilt, CameraZoom, transitionTime);
        }

        public override void TransitionExit(NavigationHandlerBase toCam, float transitionTime)
        {
        }

        public override void SetPosition(Vector3 position, float transition)
        {
            // A zero transition jumps at once; otherwise the tween is stored in the base's field.
            if (transition == 0f)
                RootTr.position = position;
            else
                _cameraPanTweener = RootTr.DOMove(position, transition).SetEase(_easeMode);
        }

        public override void SetRotation(float rotation, float transition)
        {
            if (transition == 0f)
                RootTr.eulerAngles = Vector3.up * rotation;
            else
                _cameraRotationTweener = RootTr.DORotate(Vector3.up * rotation, transition);
        }

        public override void SetTilt(float tilt, float transition)
        {
            if (transition == 0f)
                _cameraTilt.localEulerAngles = Vector3.right * tilt;
            else
                _cameraTiltTweener = _cameraTilt.DOLocalRotate(Vector3.right * tilt, transition).SetEase(_easeMode);
        }

        public override void SetCamera(Vector3 position, float rotation, float tilt, float zoom, float transition)
        {
            SetPosition(position, transition);
            SetRotation(rotation, transition);
            SetTilt(tilt, transition);
            // Zoom never jumps: LateUpdate eases it whatever the transition.
            TargetAnimatedZoom = zoom;
        }

        /// <summary>
        /// The centre of the wells in the UTM scene (ED50), at sea level.
        /// </summary>
        private Vector3 GetWellsCenterUtm()
        {
            var center = GetWellsArea().Center;
            // The box centre's x (latitude) and y (longitude) go in that order; the UTM easting
            // and northing become x and z at height 0.
            var utm = GeoConversions.LatLonToUtm(center.x, center.y, ContentManager.UtmScaleFactor, "ED50");
            return new Vector3((float) utm.x, 0f, (float) utm.y);
        }
    }
}
