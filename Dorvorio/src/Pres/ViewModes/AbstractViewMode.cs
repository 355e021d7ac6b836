/*
 * Defines each view's behaviour for drawing map-object layers and for selecting objects.
 * ScreenBoxSelect and ScreenPointSelect convert screen input into a view-specific world box or
 * position and pass it to BoxSelect or PointSelect. InitDrawing attaches one
 * MapObjectLayerRenderer to each sublayer's transform and drops it from the dictionary when the
 * layer goes inactive or is deleted. ViewMode2D does selection on the flat map. The 3D and globe
 * modes skip drawing, return empty selections, and throw NotSupportedException from their screen
 * conversions, which makes their ScreenBoxSelect and ScreenPointSelect throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.Container;
using Dorvorio.Pres.MonoBehaviours.Map;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.Navigation.NavigationHandlers;
using Dorvorio.Pres.Temp;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Core.Managers;
using Mapbox.Unity.Utilities;
using Mapbox.Utils;
using UnityEngine;
using Object = UnityEngine.Object;
using RectExtensions = Dorvorio.Pres.Utils.RectExtensions;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.ViewModes
{
	public interface IViewType
	{
		public ViewType View { get; }
		public void InitDrawing(SubLayer layer);
		public IEnumerable<MapObject> ScreenBoxSelect(Rect screenRect);
		public IEnumerable<MapObject> ScreenPointSelect(Vector2 screenPoint);
	}
	
	/// <summary>
	/// Collection of methods and properties specifying behaviour in each view.
	/// </summary>
	public abstract class AbstractViewMode<TWorldBoundingBox, TWorldPosition> : IViewType
	{
		protected abstract TWorldBoundingBox GetBoundingBox(Rect screenRect);
		protected abstract TWorldPosition GetPosition(Vector2 screenPoint);
		
		public abstract IEnumerable<MapObject> BoxSelect(TWorldBoundingBox boundingBox);
		public abstract IEnumerable<MapObject> PointSelect(TWorldPosition worldPosition);
		
		public ViewType View { get; }
		/// <summary>
		/// BoxSelect in ViewMode2D iterates these renderers, so only layers initialised through
		/// InitDrawing can be selected.
		/// </summary>
		public readonly Dictionary<SubLayer, MapObjectLayerRenderer> LayerRenderers = new Dictionary<SubLayer, MapObjectLayerRenderer>();

		protected virtual bool SkipDrawing => false;
		
		protected AbstractViewMode(ViewType viewType)
		{
			View = viewType;
		}
		
		public void InitDrawing(SubLayer layer)
		{
			if (SkipDrawing) return;

			// A renderer is created when the layer has no entry or when its entry is null.
			if (LayerRenderers.TryGetValue(layer, out var renderer))
			{
				if (renderer == null)
					LayerRenderers[layer] = CreateRenderer();
			}
			else
			{
				LayerRenderers.Add(layer, CreateRenderer());
			}

			layer.OnOverrideInactive += () => LayerRenderers.Remove(layer);
			layer.OnDeleting += () => LayerRenderers.Remove(layer);

			MapObjectLayerRenderer CreateRenderer()
			{
				// The renderer component goes onto the sublayer's transform registered with the
				// layer manager, and the layer is passed as a MapObjectSubLayer.
				return AppManagers.LayerManager.Instance.SubLayerTransforms[layer]
					.gameObject.AddComponent<MapObjectLayerRenderer>()
					.Init(layer as MapObjectSubLayer);
			}
		}

		public IEnumerable<MapObject> ScreenBoxSelect(Rect screenRect) => BoxSelect(GetBoundingBox(screenRect));
		public IEnumerable<MapObject> ScreenPointSelect(Vector2 screenPoint) => PointSelect(GetPosition(screenPoint));
	}

	public class ViewMode2D : AbstractViewMode<Rect, Vector2>
	{
		private MapNavigationHandler _navigation;
		private MapNavigationHandler Navigation => _navigation ?? (_navigation = CameraManager.Instance.MapCamera);

		private const float PointerAreaSize = 0.05f;
		private Func<Vector2d, Vector3> _geoToWorldPosition;
		public ViewMode2D() : base(ViewType.Map) { }

		private Func<Vector2d, Vector3> GeoToWorldPosition => _geoToWorldPosition ?? (_geoToWorldPosition = AppManagers.MapManager.Instance.GeoToWorldPosition);
		protected override Rect GetBoundingBox(Rect screenRect)
		{
			var box = new RectBounds(screenRect);
			// The geo bounds are sorted so that SouthWest and NorthEast are the minimum and
			// maximum corners, which gives a valid min/max world rect from their x and z.
			var geoBounds = AppManagers.MapManager.Instance.GetGeoBounds(box).Sorted();
			var bl = GeoToWorldPosition(geoBounds.SouthWest);
			var tr = GeoToWorldPosition(geoBounds.NorthEast);
			
			return Rect.MinMaxRect(bl.x, bl.z, tr.x, tr.z);
		}
		/// <summary>
		/// The screen ray hits the map plane, and the hit point is flattened to x/z.
		/// </summary>
		protected override Vector2 GetPosition(Vector2 screenPoint) => AppManagers.MapManager.Instance.ScreenRayToWorldPosition(screenPoint).ToVector2xz();

		/// <summary>
		/// Results are yielded lazily, skipping hidden layers and objects that are not
		/// interactable.
		/// </summary>
		public override IEnumerable<MapObject> BoxSelect(Rect boundingBox)
		{
			foreach (var (layer, renderer) in LayerRenderers)
			{
				if (!layer.IsVisible) continue;
				foreach (var mapObject in renderer.GetVisibleInArea(boundingBox))
				{
					if(!mapObject.IsInteractable())continue;
					yield return mapObject;
				}
			}
		}

		public override IEnumerable<MapObject> PointSelect(Vector2 worldPosition)
		{
			// The pick box scales with zoom and is at least 0.01 wide: an orthographic size of 20
			// gives a 1×1 box, while 0.1 gives 0.005, raised to 0.01.
			var ptSize = Navigation.Camera.orthographicSize * PointerAreaSize;
			var boxSize = Vector2.one * Mathf.Max(ptSize, 0.01f);
			var boundingBox = new Rect(worldPosition - boxSize * 0.5f, boxSize);
			
			var cast = BoxSelect(boundingBox);

			foreach (var mapObject in cast)
			{
				// The box is only a coarse filter; the exact test uses the unclamped ptSize around
				// the point.
				if(mapObject.IntersectsGeo(worldPosition, ptSize))
					yield return mapObject;
			}
		}
		
		public IEnumerable<MapObject> RadiusSelect(Vector2d latLongCoord, double radius)
		{
			// Unlike BoxSelect, this walks every map object of visible layers directly, keeping
			// active objects within the radius.
			foreach (var layer in LayerRenderers.Keys.Cast<MapObjectSubLayer>())
			{
				if (!layer.IsVisible) continue;
				foreach (var mapObject in layer.MapObjects)
				{
					if(!mapObject.IsActive) continue;
					if(!mapObject.IntersectsGeoRadius(latLongCoord, radius)) continue;
					yield return mapObject;
				}
			}
		}
	}

	public class ViewMode3D : AbstractViewMode<Bounds, Vector3>
	{
		private const float PointerAreaSize = 0.01f;

		private readonly SubSurfaceCylinder _subSurfaceCylinder;

		private ChangeSkyboxMaterial _changeSkybox;
		
		private UtmNavigationHandler _navigation;
		private UtmNavigationHandler Navigation => _navigation ?? (_navigation = CameraManager.Instance.UtmCamera);

		protected override bool SkipDrawing => true;

		protected override Bounds GetBoundingBox(Rect screenRect) => throw new NotSupportedException();
		protected override Vector3 GetPosition(Vector2 screenPoint) => throw new NotSupportedException();
		public override IEnumerable<MapObject> BoxSelect(Bounds boundingBox) => MapObject.EmptyCollection;
		public override IEnumerable<MapObject> PointSelect(Vector3 worldPosition) => MapObject.EmptyCollection;
		
		public ViewMode3D() : base(ViewType.Utm)
		{
			// A ModelContainer must exist in the scene; the cylinder and skybox objects are
			// instantiated from it.
			var models = Object.FindObjectOfType<ModelContainer>();
			
			_subSurfaceCylinder = Object.Instantiate(models.SubSurfCylinder);
			_changeSkybox = Object.Instantiate(models.ChangeSkyboxMaterialObject);
			// The initial state is applied first, and from then on every view change shows the
			// cylinder only in the Utm view.
			SetSubSurfaceCylinderActive((ViewType)CameraManager.Instance.CurrentViewType);
			CameraManager.Instance.CurrentViewType.OnChanged += SetSubSurfaceCylinderActive;
		}

		private void SetSubSurfaceCylinderActive(ViewType view)
		{
			var isUtm = view == ViewType.Utm;
			_subSurfaceCylinder.gameObject.SetActive(isUtm);
		}
	}

	public class ViewModeGlobe : AbstractViewMode<Bounds, Vector3>
	{
		private readonly ITheme _theme;

		public ViewModeGlobe(ITheme theme) : base(ViewType.Globe)
		{
			// The theme is stored but is not read by any member of this class.
			_theme = theme;
		}
		
		protected override Bounds GetBoundingBox(Rect screenRect) => throw new NotSupportedException();
		protected override Vector3 GetPosition(Vector2 screenPoint) => throw new NotSupportedException();
		public override IEnumerable<MapObject> BoxSelect(Bounds boundingBox) => MapObject.EmptyCollection;
		public override IEnumerable<MapObject> PointSelect(Vector3 worldPosition) => MapObject.EmptyCollection;
		protected override bool SkipDrawing => true;
	}
}
