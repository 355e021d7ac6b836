/*
 * Renders a Mapbox map through the camera on this object's parent and marks on it where the active
 * main view is looking. Init points the map at the minimap image source, subscribes to widget size
 * changes once the UI manager is ready, and subscribes to camera changes. Each camera change runs
 * UpdateMinimap. UpdateMinimap recentres the map at the active camera's geo position, projects the
 * camera's viewport corners onto the ground plane, and remaps world positions into that span
 * before handing them to the minimap UI. SetLarge tweens the camera's orthographic size and
 * changes how many zoom steps the minimap stays behind the main map.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Widgets.Minimap;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Core.Managers;
using Dorvorio.Shared.Models;
using Mapbox.Utils;
using UnityEngine;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Assets.Pres.MonoBehaviours.Map.Minimap
{
	public class MiniMap : MapboxMapBase
	{
		// Fields
		private readonly Plane _mapPlane = new Plane(Vector3.up, Vector3.zero);

		[SerializeField]
		private Material _renderTextureMaterial;

		/// <summary>
		/// These are the orthographic camera sizes that SetLarge tweens between.
		/// </summary>
		private int SmallCameraSize = 30;
		private int LargeCameraSize = 80;

		/// <summary>
		/// The minimap zoom is the main camera zoom minus this step count, so the large minimap, at
		/// 3 steps, shows more detail than the small one, at 5.
		/// </summary>
		private int SmallZoomBehind = 5;
		private int LargeZoomBehind = 3;

		private MinimapWidget _minimapWidget;
		private MinimapUi _minimapUi;

		public Camera _camera;

		private CameraManager _camMan;

		private int _stepsBehindMainMap;
		private bool _isLarge;
		/// <summary>
		/// This list is reused across Wellbore updates and cleared at the start of each one.
		/// </summary>
		private List<Vector2> _uiPosCache = new List<Vector2>();

		// Properties
		private MinimapWidget MinimapWidget => _minimapWidget ?? (_minimapWidget = AppManagers.UiManager.Instance.UiContainer.Widgets.Minimap);

		/// <summary>
		/// On first access this lazily runs SetRenderTarget on the widget's UI, which assigns the
		/// render material and syncs the large/small state.
		/// </summary>
		private MinimapUi MinimapUi => _minimapUi ?? (_minimapUi = SetRenderTarget(MinimapWidget.MinimapUi));

		private CameraManager CamMan => _camMan ?? (_camMan = CameraManager.Instance);


		// Methods
		public override void Init(IUiStyle uiStyle, IMapStyle mapStyle)
		{
			// The handler is subscribed before Initialize, so it is in place whenever the
			// initialization event fires.
			_map.OnInitialized += InitializationFinished;

			_map.ImageLayer.SetLayerSource(mapStyle.ThemeMapSetup.MinimapImageSource);

			_map.Initialize(AppManagers.MapManager.Instance.CurrentLatLon, 1);


			_camera = transform.parent.GetComponent<Camera>();
			// This recentres the map on a fixed coordinate at zoom 2 until the first camera update
			// moves it.
			_map.UpdateMap(new Vector2d(63.5, 12.5), 2);

			// The callback is deferred until the UI manager is ready, because MinimapWidget reads
			// the UI container.
			AppManagers.UiManager.OnInitialized(() =>
			{
				_stepsBehindMainMap = SmallZoomBehind;
				MinimapWidget.IsLarge.OnChanged += SetLarge;
			});


			CameraManager.OnCameraChanged += UpdateMinimap;
		}

		public void SetLarge( bool isLarge)
		{
			// Repeated calls with the same state return early, so no tween restarts.
			if (_isLarge == isLarge) return;
			_isLarge = isLarge;

			var endValue = isLarge ? LargeCameraSize : SmallCameraSize;
			// The camera's orthographic size is tweened to the new size over 0.2 seconds.
			_camera.DOOrthoSize(endValue, 0.2f);

			_stepsBehindMainMap = isLarge ? LargeZoomBehind : SmallZoomBehind;
		}

		public Vector3 ViewportToWorldPosition(Vector3 viewportPt)
		{
			return ScreenRayToWorldPosition(_camera.ViewportToScreenPoint(viewportPt));
		}

		public Vector3 ScreenRayToWorldPosition(Vector2 screenPt)
		{
			var ray = _camera.ScreenPointToRay(screenPt);
			// A ray that is parallel to the plane or points away from it yields Vector3.zero
			// rather than a hit point.
			return _mapPlane.Raycast(ray, out var enter) ? ray.GetPoint(enter) : Vector3.zero;
		}

		public MinimapUi SetRenderTarget(MinimapUi ui)
		{
			_minimapUi = ui;
			// Unity's implicit bool is false for both null and destroyed objects, so the material
			// is assigned only to a live UI.
			if (ui)
			{
				ui.RenderTextureTarget.material = _renderTextureMaterial;
			}

			// Large mode is kept only when the target is the widget's own UI; any other target
			// forces small mode.
			SetLarge(ui == MinimapWidget.MinimapUi && MinimapWidget.IsLarge);
			return ui;
		}

		public void UpdateMinimap()
		{
			if (!CameraManager.IsInitialized) return;
			if (!AppManagers.UiManager.IsInitialized) return;
			// The first access to MinimapUi here binds the render target.
			if (!MinimapUi.isActiveAndEnabled) return;

			_map.UpdateMap(CamMan.ActiveCamera.GeoPosition, GetMinimapZoom());

			// Viewport (0,1) is the top-left corner and (1,0) is the bottom-right; these flattened
			// corners define the x and z spans that positions are remapped against.
			var tlWorld = ViewportToWorldPosition(new Vector3(0, 1, 1)).SetY(0);
			var brWorld = ViewportToWorldPosition(new Vector3(1, 0, 1)).SetY(0);

			var xRange = new FloatRange(tlWorld.x, brWorld.x);
			var yRange = new FloatRange(tlWorld.z, brWorld.z);

			switch (CamMan.CurrentViewType.Value)
			{
				case ViewType.Map:
				case ViewType.Document:
					// The main map's visible geo area is projected into minimap world space and
					// remapped into a rectangle; its centre is the midpoint of each axis, e.g. x
					// 0.2 and 0.6 give 0.4.
					var innerGeoBounds = GeoBounds.Fixed(AppManagers.MapManager.Instance.GetUiRelativeGeoBounds());
					var tlWorldInner = _map.GeoToWorldPosition(innerGeoBounds.TopLeft.ToVector2D()).SetY(0);
					var brWorldInner = _map.GeoToWorldPosition(innerGeoBounds.BottomRight.ToVector2D()).SetY(0);
					
					
					var tlInner = MathHelper.RemapValue(xRange, FloatRange.One, tlWorldInner.x);
					var brInner =  MathHelper.RemapValue(xRange, FloatRange.One, brWorldInner.x);
					
					var tlInnerY =  MathHelper.RemapValue(yRange, FloatRange.One, tlWorldInner.z);
					var brInnerY =  MathHelper.RemapValue(yRange, FloatRange.One, brWorldInner.z);
					
					var topLeft = new Vector2(tlInner, tlInnerY);
					var bottomRight = new Vector2(brInner, brInnerY);
					var center = new Vector2(Mathf.Lerp(tlInner, brInner, 0.5f), Mathf.Lerp(brInnerY, tlInnerY, 0.5f));
					_minimapUi.UpdateArea(center, topLeft, bottomRight);
					break;
				
				case ViewType.Utm:
					var utmPos = CamMan.UtmCamera.Position;
					var utmZone = AppManagers.MapManager.Instance.CurrentUtmZone;

					// The UTM camera position is divided by UtmScaleFactor to turn scene units
					// into UTM coordinates, which are then converted using the current zone.
					var latLong = GeoConversions.UtmToLatLon(
						utmPos.x / AppManagers.ContentManager.UtmScaleFactor,
						utmPos.z / AppManagers.ContentManager.UtmScaleFactor,
						utmZone);

					var worldPos = _map.GeoToWorldPosition(latLong).SetY(0);
					var u = MathHelper.RemapValue(xRange, FloatRange.One, worldPos.x);
					var v =  MathHelper.RemapValue(yRange, FloatRange.One, worldPos.z);

					_minimapUi.UpdatePosition(new Vector2(u, v));
					break;
				
				case ViewType.Wellbore:
					if(_uiPosCache.Count > 0)
						_uiPosCache.Clear();
					
					// When there are no active wellbores the cache stays empty, so
					// UpdateMultiplePoints receives an empty list.
					if (CamMan.WellpathCamera.ActiveWellbores != null)
					{
						foreach (var wellpathView in CamMan.WellpathCamera.ActiveWellbores)
						{
							var wellPosWorld = _map.GeoToWorldPosition(wellpathView.BoundingBox.LatLonCoordinate.ToVector2D()).SetY(0);
							var x = MathHelper.RemapValue(xRange, FloatRange.One, wellPosWorld.x);
							var y = MathHelper.RemapValue(yRange, FloatRange.One, wellPosWorld.z);
							_uiPosCache.Add(new Vector2(x, y));
						}
					}

					// The cached points follow the order of ActiveWellbores, which is the order
					// HoveredWellIndex refers to.
					_minimapUi.UpdateMultiplePoints(_uiPosCache, CamMan.WellpathCamera.UiController.HoveredWellIndex);
					break;
				case ViewType.Globe:
					var latitudeLongitude = CamMan.GlobeCamera.GeoPosition;
					var latLongWorld = _map.GeoToWorldPosition(latitudeLongitude).SetY(0);
					var uva = MathHelper.RemapValue(xRange, FloatRange.One, latLongWorld.x);
					var uvb = MathHelper.RemapValue(yRange, FloatRange.One, latLongWorld.z);
					_minimapUi.UpdatePosition(new Vector2(uva, uvb));
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private float GetMinimapZoom()
		{
			switch (CamMan.CurrentViewType.Value)
			{
				case ViewType.Map:
				case ViewType.Document:
				case ViewType.Globe:
					// The result is clamped to at least 1: a camera zoom of 10 gives 5 when small
					// and 7 when large, and a camera zoom of 4 in small mode gives max(1, -1) = 1.
					return Mathf.Max(1, CamMan.ActiveCamera.CameraZoom - _stepsBehindMainMap);
				case ViewType.Wellbore:
					var wellBounds = CamMan.WellpathCamera.GetWellsArea();
					// The diagonal of the wells area picks the zoom: 0.5 gives 6, 2 gives 5, and 5
					// gives 2.
					var distance = Vector2d.Distance(wellBounds.Min, wellBounds.Max);
					switch (distance)
					{
						case < 1:
							return 6;
						case < 3:
							return 5;
						default:
							return 2;
					}
				case ViewType.Utm:
					return 5;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
