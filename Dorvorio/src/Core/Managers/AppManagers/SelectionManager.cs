/*
 * Lets the user pick map objects with a box, lasso, radius or point click, and keeps the chosen
 * objects in a watchable list. Adding to the list sets each object's IsSelected to true and
 * removing sets it to false; every change refreshes AnySelected and raises OnSelectionChanged. A
 * drag runs from StartSelection through Update, which feeds the mouse to the active shape each
 * frame, to EndSelection on left-button release, followed by a delayed HideSelectionVisualization.
 * A data type filter set by a tool applies only to tool-driven selections. SetSelectionVisibility
 * copies the selection into a private tag and uses it to show, hide or reset every loaded map
 * object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DocumentFormat.OpenXml.EMMA;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.Input.Selection;
using Dorvorio.Pres.Input.Tools;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.MonoBehaviours.Map.MapTools;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.MonoBehaviours.UI.Views;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Pres.ViewModes;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Startup;
using JetBrains.Annotations;
using Mapbox.Directions;
using Mapbox.Geocoding;
using Mapbox.Map;
using Mapbox.Unity;
using Mapbox.Unity.MeshGeneration.Data;
using Mapbox.Unity.Utilities;
using Mapbox.Utils;
using Mapbox.VectorTile.ExtensionMethods;
using Microsoft.Identity.Client;
using PrimitiveUI;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Screen = UnityEngine.Device.Screen;
using Transform = UnityEngine.Transform;

namespace Dorvorio.Core.Managers.AppManagers
{
	public class SelectionManager : AbstractManager
	{
		/// <summary>
		/// Box and Lasso draw on the 2D primitive canvas through a SelectionShape; Radius uses the
		/// ruler tool object instead and has no shape.
		/// </summary>
		private enum SelectionType
		{
			Box,
			Lasso,
			Radius
		}

		/// <summary>
		/// Radius maps to null, so _activeSelectionShape is null during a radius selection and may
		/// only be called on inside the Box/Lasso branches.
		/// </summary>
		private Dictionary<SelectionType, SelectionShape> _selectionShapes;
		private SelectionShape _activeSelectionShape;

		private PrimitiveCanvas _selectionDrawingCanvas;

		/// <summary>
		/// Static, so it is shared across instances; it lives on this manager's own GameObject.
		/// </summary>
		private static MeshCollider _selectionCollider;
		private Transform          _selectionObjectsParent;

		private RadiusRulerToolObject _radiusMeasureShape;

		#region Properties

		public Collider SelectionCollider => _selectionCollider;
		public bool     SelectionActive   { get; private set; }

		public bool TableViewActive;

		/// <summary>
		/// _worldEndPosition is zeroed at the top of every Update and set only in the frame where
		/// the left button is released, so BoxSelection sees a real end point only when it runs
		/// within that frame.
		/// </summary>
		private Vector3 _worldStartPosition;
		private Vector3 _worldEndPosition;

		private SelectionType _activeSelectionType;

		public Action OnSelectionChanged;

		public IEnumerable<IMapObjectIdentifier> SelectedMapObjects => _selectedMapObjects;
		/// <summary>
		/// Constructed in Init with add and remove callbacks that drive each object's IsSelected
		/// flag.
		/// </summary>
		private WatchableList<IMapObjectIdentifier> _selectedMapObjects;

		public int SelectionCount => _selectedMapObjects.Count;

		public Action OnSelectionEnded;

		/// <summary>
		/// Mirrors HasContent of the selection list and is updated on every list change.
		/// </summary>
		public readonly BoolWatchable AnySelected = new BoolWatchable();

		/// <summary>
		/// _dataTypeToolFilter stays null until SetSelectionToolFilter runs; Match reads it only
		/// when _dataTypeToolFilterOn is true, which that same call sets.
		/// </summary>
		private bool                _dataTypeToolFilterOn;
		private DataType[]          _dataTypeToolFilter;
		#endregion

		private static SelectionManager        _instance;
		public static  SelectionManager        Instance => GetInstance(ref _instance);
        /// <summary>
        /// Callbacks queued by OnInitialized before Init has run; Init invokes them once
        /// initialization finishes.
        /// </summary>
        private static Action                  _onInitialized;

        #region Initialization
		protected override void Init()
		{
			_selectionObjectsParent = new GameObject("Selection objects").transform;
			_selectionObjectsParent.position = Vector3.up * 100;
			_selectionDrawingCanvas =
				UiSetupProvider.CreatePrimitiveCanvas("Selection Border", UiManager.Instance.Canvases.MainCanvas.UiBehind);
			_selectionDrawingCanvas.rectTransform.Stretch().SetAsLastSibling();

			// The collider below is added to this same GameObject, so this layer keeps raycasts
			// from hitting it.
			gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
			_selectionCollider = gameObject.AddComponent<MeshFilter>().gameObject.AddComponent<MeshCollider>();
			_selectionCollider.gameObject.AddComponent<MeshRenderer>();
			// A MeshCollider has to be convex to act as a trigger; the kinematic, gravity-free
			// Rigidbody lets trigger events fire without physics moving the object.
			_selectionCollider.convex = true;
			_selectionCollider.isTrigger = true;
			_selectionCollider.gameObject.AddComponent<Rigidbody>().useGravity = false;
			_selectionCollider.GetComponent<Rigidbody>().isKinematic = true;


			_selectionShapes = new Dictionary<SelectionType, SelectionShape>
			{
				{ SelectionType.Box, new SelectionRectangle(_selectionDrawingCanvas) },
				{ SelectionType.Lasso, new SelectionLasso(_selectionDrawingCanvas) },
				{ SelectionType.Radius, null },
			};

			// The ruler stays inactive until a radius selection starts and is parented under the
			// selection objects root.
			_radiusMeasureShape = new GameObject("Radius Selection Object")
			                     .AddComponent<RadiusRulerToolObject>().Init(false, true);
			_radiusMeasureShape.gameObject.SetActive(false);
			_radiusMeasureShape.transform.SetParent(_selectionObjectsParent);

			_selectedMapObjects = new WatchableList<IMapObjectIdentifier>(
				m => m.Reference.IsSelected.Value = true,
				m => m.Reference.IsSelected.Value = false
				);

			// Every list change recomputes AnySelected before notifying listeners, so handlers of
			// OnSelectionChanged already see the updated flag.
			_selectedMapObjects.OnValueChanged += () =>
			{
				AnySelected.Value = _selectedMapObjects.HasContent;
				OnSelectionChanged?.Invoke();
			};

			// Holding Ctrl over the map starts a box selection through TryStartSelection.
			InputHandler.CtrlIsPressed.OnChanged += TryStartSelection;

			// Internal tag used only as a container for the selected objects when visibility modes
			// are applied.
			SelectionVisibilityTag = new MapObjectTag(Guid.NewGuid(), "Selection visibility", string.Empty, Color.clear, 0);

			// Subscribes for later theme changes and also applies the current theme at once, so
			// the stroke is styled before any selection is drawn.
			ApplicationSettings.OnSetTheme += theme => SetTheme(theme.UiStyle);
			SetTheme(ApplicationSettings.Theme.UiStyle);

            // The flag is set before the queued callbacks run, so a callback that calls
            // OnInitialized runs at once instead of being queued again.
            IsInitialized = true;
            _onInitialized?.Invoke();
		}

        public static bool IsInitialized { get; private set; } = false;
        /// <summary>
        /// Runs the action immediately when Init has already finished; otherwise it is queued and
        /// runs at the end of Init.
        /// </summary>
        public static void OnInitialized(Action callAction)
        {
            if (IsInitialized)
                callAction();

            else _onInitialized += callAction;
        }

		private void SetTheme(IUiStyle style)
		{
			// The stroke style is set on SelectionShape itself rather than per instance: icon
			// color, width 1, absolute scaling.
			SelectionShape.SetStrokeStyle(new StrokeStyle(style.IconColor, 1, StrokeScaleMode.Absolute));
			_radiusMeasureShape.SetTheme(ApplicationSettings.Theme);
		}
		#endregion

		#region Open/Close
		public void StartBoxSelection() => StartSelection(SelectionType.Box, InputHandler.MousePosition);
		public void StartRadiusSelection() => StartSelection(SelectionType.Radius, InputHandler.MousePosition);

		private void StartSelection(SelectionType type, Vector2 startPosition)
		{
			// Cancels a pending HideSelectionVisualization from the previous selection, which
			// would otherwise null the new active shape and clear the canvas partway through the
			// new drag.
			StopAllCoroutines();
			_worldStartPosition = Vector3.zero;

			SelectionActive = true;
			_activeSelectionType = type;
			_activeSelectionShape = _selectionShapes[type];

			switch (type)
			{
				case SelectionType.Box:
				case SelectionType.Lasso:
					_activeSelectionShape.StartSelection(startPosition);

					// Stored for BoxSelection, which builds its world bounds from this point and
					// _worldEndPosition.
					_worldStartPosition = CameraManager.Instance.Camera.ScreenToWorldPoint(InputHandler.MousePosition);
					_selectionDrawingCanvas.transform.SetAsLastSibling();
					break;
				case SelectionType.Radius:
					// The ruler is centered at the cursor's geographic position, made editable and
					// handed to InputHandler as the object being edited.
					_radiusMeasureShape.GeoPosition = InputHandler.MousePositionLatLong;
					_radiusMeasureShape.gameObject.SetActive(true);
					_radiusMeasureShape.SetEditable(true);
					InputHandler.Instance.SetToEdit(_radiusMeasureShape);
					_radiusMeasureShape.SetTheme(ApplicationSettings.Theme);
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}

		/// <summary>
		/// Returns at once when no selection is active, so a second call after a release or cancel
		/// does nothing.
		/// </summary>
		private void EndSelection(Vector2 endPosition)
		{
			if (!SelectionActive)
				return;

			SelectionActive = false;

			switch (_activeSelectionType)
			{
				case SelectionType.Box:
				case SelectionType.Lasso:
					_activeSelectionShape.EndSelection(endPosition);
					break;

				case SelectionType.Radius:
					// The radius comes from the ruler's first segment, or 0 when it has none;
					// toolSelection is true here, so any tool data type filter applies.
					AddSelection(SelectablesInRadius(_radiusMeasureShape.GeoPosition, _radiusMeasureShape.SegmentRadiuses.FirstOrDefault()), toolSelection: true);
					_radiusMeasureShape.SetEditable(false);
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}

			// Uses the default 1.5 second delay, so the finished outline or ruler stays visible
			// briefly before it is cleared.
			StartCoroutine(HideSelectionVisualization());
		}

		public void EndSelection() => EndSelection(InputHandler.MousePosition);

		public void CancelSelection()
		{
			// The cancelled selection no longer ends on the next mouse release.
			SelectionActive = false;
			// A zero delay still waits for the coroutine to resume before anything is cleared.
			StartCoroutine(HideSelectionVisualization(0));
		}

		/// <summary>
		/// Drops the active shape, clears the canvas, ends any InputHandler edit and hides the
		/// ruler, for box and radius selections alike.
		/// </summary>
		private IEnumerator HideSelectionVisualization(float timer = 1.5f)
		{
			yield return new WaitForSeconds(timer);
			_activeSelectionShape = null;
			_selectionDrawingCanvas.Clear();

			InputHandler.Instance.FinishEdit();
			_radiusMeasureShape.gameObject.SetActive(false);
		}
		#endregion

		#region Action

		[UsedImplicitly]
		private void Update()
		{
			// Reset every frame; only the release frame below gives it a real value.
			_worldEndPosition = Vector3.zero;
			if (SelectionActive)
			{
				switch (_activeSelectionType)
				{
					case SelectionType.Box:
					case SelectionType.Lasso:
						if (_activeSelectionShape == null)
							break;
						_activeSelectionShape.UpdateSelection(InputHandler.MousePosition);

						break;


					case SelectionType.Radius:
						// Nothing is updated per frame here; the ruler's state is read only when
						// the selection ends.
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}

				if (InputHandler.Input.MouseLeft.IsJustReleased)
				{
					// Must be set before EndSelection so the box selection that follows works with
					// this frame's end point.
					_worldEndPosition = CameraManager.Instance.Camera.ScreenToWorldPoint(InputHandler.MousePosition);
					EndSelection();
					ToolsManager.Instance.FinishTool();
				}
			}
		}

		private bool _selectionActiveByCtrl;
		/// <summary>
		/// The flag ensures that one Ctrl press activates only one tool and that releasing Ctrl
		/// cancels only a tool that Ctrl started; pressing Ctrl away from the map starts nothing,
		/// so the release does nothing either.
		/// </summary>
		private void TryStartSelection(bool ctrlPressed)
		{
			if (ctrlPressed && !_selectionActiveByCtrl && InputHandler.IsOverMap)
			{
				_selectionActiveByCtrl = true;
				ToolsManager.Instance.ActivateTool(new BoxSelectionTool());
			}

			if (!ctrlPressed && _selectionActiveByCtrl)
			{
				_selectionActiveByCtrl = false;
				ToolsManager.Instance.CancelTool();
			}
		}

		/// <param name="toolSelection">This bool value is used to keep track if the selection was activated by a tool
		/// or through some other means (likely outside of SelectionManager). This is only used to filter a selection
		/// with active DataTypeFilters from the tool. If this value is false, no filter is applied.<br></br>
		/// The original problem is that the DataTypeFilter should not be applied visually via MapObject.IsActive to
		/// MapObjects, which would be the easiest way. As such a proposal, what is needed is a flag for "Valid target
		/// for tool selection". This should be set to false in the below methods, that get called from general
		/// commands, or if act, the commands whose result should also be filtered by the tool (e.g. mapobject regions),
		/// the tools should implement similar filters for their result. The issue is that the Filter is knowledge from
		/// the Tool itself (in its configurator), however it can sometimes be unknown to the general command that is
		/// called by the tool.</param>
		public void PointSelection(Vector2 screenPosition, bool toolSelection)
		{
			switch (CameraManager.Instance.ActiveCamera.ViewType)
			{
				case ViewType.Map:
					// When several objects lie under the point, the one whose layer has the lowest
					// OrderIndex is picked; a point with none clears the selection.
					var selected = ContentManager.Instance.GetAtPoint(screenPosition)
					              .OrderBy(m => m.Layer.Settings.OrderIndex)
					              .FirstOrDefault();
					// A hit adds to the current selection instead of replacing it, and an object
					// that is already selected is left as is.
					if (selected == null)
						ClearSelection();
					else
						SelectMapObject(selected, toolSelection);
					break;

				case ViewType.Utm:
				case ViewType.Globe:
				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Scratch list shared by BoxSelection and SelectablesInRadius; each call clears or
		/// replaces it, so a list returned by SelectablesInRadius must not be held across another
		/// call.
		/// </summary>
		private List<MapObject> _mapObjects = new List<MapObject>();
		/// <summary>
		/// Combines cluster leaves inside the world-space drag bounds with objects found by the
		/// screen-space box; overlap between the two is removed by the Union in AddSelection. For
		/// Utm and Globe nothing is added, so the selection is only cleared when clearFirst is
		/// true.
		/// </summary>
		public void BoxSelection(Rect screenBounds, bool clearFirst = true, bool toolSelection = true)
		{
			if (clearFirst)
				ClearSelection();

			switch (CameraManager.Instance.ActiveCamera.ViewType)
			{
				case ViewType.Map:

					Rect bounds = new[] { _worldStartPosition, _worldEndPosition }.CreateFrom();

					if (ContentManager.Instance.ClusterRenderer.GetLeafMapObject(bounds) != null)
					{
						_mapObjects = ContentManager.Instance.ClusterRenderer
						                      .GetLeafMapObject(bounds).ToList();
					}
					else
						_mapObjects.Clear();
					
					_mapObjects.AddRange(SelectablesInArea(screenBounds));
					
					var selected = _mapObjects;
					AddSelection(selected, toolSelection: toolSelection);
					Debug.Log(SelectedMapObjects.Count().ToString()+" objects selected");
					break;

				case ViewType.Utm:
				case ViewType.Globe:
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private Vector2dBounds GetGeoBounds(RectBounds worldBounds)
		{
			return new Vector2dBounds(MapManager.Instance.WorldToGeoPosition(MapManager.Instance.ScreenRayToWorldPosition(worldBounds.LeftTop)),
			                          MapManager.Instance.WorldToGeoPosition(
				                          MapManager.Instance.ScreenRayToWorldPosition(
					                          worldBounds.RightBottom)));
		}

		IEnumerator DoColliderSelection()
		{
			_selectionCollider.enabled = true;
			transform.position = Vector3.zero;

			yield return new WaitForSeconds(.5f);

			_selectionCollider.enabled = false;
		}

		/// <summary>
		/// Keeps the existing selection first and appends new objects that pass the tool filter and
		/// are active, unless includeDisabled is set. Example: selection {A, B} plus incoming {B, C
		/// inactive, D} gives {A, B, D}.
		/// </summary>
		public void AddSelection(IEnumerable<MapObject> mapObjects, bool includeDisabled = false, bool toolSelection = false)
		{
			_selectedMapObjects.ReplaceAllWith(SelectedMapObjects
			                                  .Union(
				                                  mapObjects.Where(m => MatchesDataTypeFilter(m, toolSelection) && (includeDisabled || m.IsActive)))
			                                  .Distinct(), 
			                                  sortList: false);
		}

		public IEnumerable<MapObject> SelectablesInArea(Rect screenBounds)
		{
			// A null current view yields an empty collection instead of throwing.
			return ContentManager.Instance.CurrentViewType?.ScreenBoxSelect(screenBounds) 
			       ?? MapObject.EmptyCollection;
		}

		/// <summary>
		/// Only a ViewMode2D gives results; cluster leaves within the radius are followed by direct
		/// radius hits, and these may overlap.
		/// </summary>
		private IEnumerable<MapObject> SelectablesInRadius(Vector2d coord, double radius)
		{			
			_mapObjects.Clear();
			if (ContentManager.Instance.CurrentViewType is ViewMode2D view2D)
			{
				if (ContentManager.Instance.ClusterRenderer.GetLeafForRadius(coord, radius) != null)
				{
					_mapObjects = ContentManager.Instance.ClusterRenderer
					                      .GetLeafForRadius(coord, radius).ToList();
				}
				else
					_mapObjects.Clear();
				_mapObjects.AddRange(view2D.RadiusSelect(coord, radius));
				return _mapObjects;
			}

			return MapObject.EmptyCollection;
		}

		/// <summary>
		/// The public overload passes toolSelection false, so the data type filter never blocks it.
		/// </summary>
		public void SelectMapObject(MapObject mapObject) => SelectMapObject(mapObject, false);

        private void SelectMapObject(MapObject mapObject, bool toolSelection)
        {
            // Skipping objects that are already selected keeps duplicates out of the list.
            if (!mapObject.IsSelected && MatchesDataTypeFilter(mapObject, toolSelection))
            {
                _selectedMapObjects.Add(mapObject);
            }
        }

		/// <summary>
		/// Passes when this is not a tool selection, when no filter is set, or when the object's
		/// DataType is in the filter. Example: a filter holding only type X with toolSelection true
		/// rejects a type Y object, but the same object passes with toolSelection false.
		/// </summary>
		private bool MatchesDataTypeFilter(MapObject mapObject, bool toolSelection)
		{
			bool Match()
			{
				foreach (var dataType in _dataTypeToolFilter)
				{
					if (mapObject.DataType == dataType)
						return true;
				}
				return false;
			};
			return !toolSelection || (!_dataTypeToolFilterOn || Match());
		}
		
		/// <summary>
		/// Clears the tag-driven active state first; the list's remove callback then sets
		/// IsSelected to false.
		/// </summary>
		private void RemoveMapObject(MapObject mapObject)
		{
			if (mapObject.IsSelected)
			{
				if (_selectedMapObjects.Count != 0)
					mapObject.SetActiveByTags(false);

				_selectedMapObjects.Remove(mapObject);
			}
		}

		/// <summary>
		/// Goes through the public SelectMapObject, so toggling ignores the tool data type filter.
		/// </summary>
		public void ToggleSelect(MapObject mapObject)
		{
			if (!mapObject.IsSelected)
				SelectMapObject(mapObject);

			else
				RemoveMapObject(mapObject);
		}

		/// <summary>
		/// Unlike AddSelection, no data type or active-state filtering is applied; the given set
		/// replaces the selection as it is.
		/// </summary>
		public void ReplaceSelection(IEnumerable<IMapObjectIdentifier> selection)
		{
			_selectedMapObjects.ReplaceAllWith(selection, false);
		}

		public void ClearSelection()
		{
			// If nothing is selected, this returns early and VisibilityButtonVal keeps its current
			// value. Otherwise the visibility goes back to None, which resets the objects' visuals.
			if (!AnySelected)
				return;

			// The list is emptied first, so SetSelectionVisibility copies an empty selection into
			// the tag before resetting visuals.
			_selectedMapObjects.ReplaceAllWith(MapObject.EmptyCollection, false);
			SetSelectionVisibility(TagVisibilityControlType.None);
		}

		/// <summary>
		/// Current visibility mode; SetSelectionVisibility compares against it to skip reapplying
		/// the same mode.
		/// </summary>
		public readonly SWatchable<TagVisibilityControlType> VisibilityButtonVal = new SWatchable<TagVisibilityControlType>();
		
		//for now we use a hard-coded MapObjectTag stored here as the ReferencedTaggedMapObjects for the visibility,
		//though it should be possible to instead use a manual list or literally any mapobject tag, since we then manually 
		//control the visibility status with the set buttons
		private MapObjectTag SelectionVisibilityTag { get; set; }

		public void SetSelectionVisibility(TagVisibilityControlType type)
		{
			// The tag's membership is rebuilt from the current selection on every call, even when
			// the mode then turns out to be unchanged and the method returns early.
			SelectionVisibilityTag.ReferencedTaggedMapObjects.Clear();
			foreach (var mObject in SelectedMapObjects)
			{
				if(!SelectionVisibilityTag.ReferencedTaggedMapObjects.Contains(mObject))
					SelectionVisibilityTag.ReferencedTaggedMapObjects.Add(mObject);
			}
			if (VisibilityButtonVal.Value == type)
				return;
			VisibilityButtonVal.Value = type;
			switch (VisibilityButtonVal.Value)
			{
				default:
					throw new ArgumentOutOfRangeException(nameof(VisibilityButtonVal), VisibilityButtonVal, null);
				case TagVisibilityControlType.None:
					//reset all map object visibilities
					ResetMapObjectVisual(SelectionVisibilityTag);
					break;
				case TagVisibilityControlType.ExclusivelyVisible:
					//show only selected map objects, visible in all views
					EnableSelectionVisibility(true, SelectionVisibilityTag);
					break;
				case TagVisibilityControlType.Hidden:
					//show opposite of exclusive, faded in secondary layer
					DisableSelectionVisibility(false, SelectionVisibilityTag);
					break;
			}

		}

		/// <summary>
		/// Called with true: selected objects are made active by tags and all others inactive, and
		/// every loaded object gets the Secondary override unless it is in Custom.
		/// </summary>
		private void EnableSelectionVisibility(bool visibility, MapObjectTag currentTagObject)
		{
			foreach (var mObject in ContentManager.Instance.AllLoadedMapObjects)
			{
				if (currentTagObject.ReferencedTaggedMapObjects.Contains(mObject))
				{
					mObject.Reference.SetActiveByTags(visibility);
				}
				else
				{
					mObject.Reference.SetActiveByTags(!visibility);
				}
				SetMapObjectOverrideState(mObject.Reference, MapObject.OverrideStateType.Secondary);
			}
		}

		/// <summary>
		/// Called with false: selected objects are made inactive and given the Secondary override,
		/// while all others go back to None.
		/// </summary>
		private void DisableSelectionVisibility(bool visibility, MapObjectTag currentTagObject)
		{
			foreach (var mObject in ContentManager.Instance.AllLoadedMapObjects)
			{
				if (currentTagObject.ReferencedTaggedMapObjects.Contains(mObject))
				{
					mObject.Reference.SetActiveByTags(visibility);
					SetMapObjectOverrideState(mObject.Reference, MapObject.OverrideStateType.Secondary);
				}
				else
				{
					SetMapObjectOverrideState(mObject.Reference, MapObject.OverrideStateType.None);
				}
			}
		}

		/// <summary>
		/// Empties the tag, then sets every loaded object inactive by tags with override None,
		/// whatever the selection was.
		/// </summary>
		private void ResetMapObjectVisual(MapObjectTag currentTagObject)
		{
			currentTagObject.ReferencedTaggedMapObjects.Clear();
			foreach (var mObject in ContentManager.Instance.AllLoadedMapObjects)
			{
				mObject.Reference.SetActiveByTags(false);
				SetMapObjectOverrideState(mObject.Reference, MapObject.OverrideStateType.None);
			}
		}

		/// <summary>
		/// Objects in the Custom override state keep it; only other states are refreshed.
		/// </summary>
		private static void SetMapObjectOverrideState(MapObject mapObject, MapObject.OverrideStateType setOverride)
		{
			if (mapObject.GetOverrideState != MapObject.OverrideStateType.Custom)
				mapObject.RefreshOverrideState(setOverride);
		}

		/// <summary>
		/// Materializes the input once; an empty sequence switches the filter off, so every tool
		/// selection then passes.
		/// </summary>
		public void SetSelectionToolFilter(IEnumerable<DataType> dataTypes)
		{
			var inputs = dataTypes as DataType[] ?? dataTypes.ToArray();
			_dataTypeToolFilterOn = inputs.Length != 0;
			_dataTypeToolFilter = inputs;
		}
		#endregion
	}
}
