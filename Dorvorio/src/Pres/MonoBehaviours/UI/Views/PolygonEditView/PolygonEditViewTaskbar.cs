/*
 * Taskbar of the polygon edit view. It shows the polygon's name in an editable field, a drawer
 * listing its coordinates, and buttons to focus the camera, open the polygon's options and leave
 * edit mode. SetEditMode is the entry point: it runs one-time listener setup, then moves event
 * subscriptions from the previous polygon to the new one. Typed name edits go straight into the
 * polygon's Name, and any point change saves the geometry back to its map object at once. The view
 * exits when that map object is flagged as removed.
 */
using System.Linq;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Util;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.Map.MapTools;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Mapbox.Unity.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.PolygonEditView {
    public class PolygonEditViewTaskbar : MonoBehaviour {

        [Header("Name")]
        [SerializeField] private TMP_InputField _nameInputField;
        [SerializeField] private EventTrigger _nameTrigger;
        [SerializeField] private Image _editNameIcon;
        [SerializeField] private FadeableElement _editNameIconFader;
        [SerializeField] private Button _focusButton;

        [Header("Coordinates drawer")]
        [SerializeField] private DrawerRect _coordinatesDrawer;
        [SerializeField] private GeoPointsLayout _coordinatesLayout;
        
        [Header("Exit")]
        [SerializeField] private Button _optionsButton;
        [SerializeField] private Button _exitButton;
        
        [Header("Stylables")]
        [SerializeField] private Image _bg;
        [SerializeField] private Image _DrawerContentBg;
        [SerializeField] private TMP_Text[] _latLongHeaders;
        [SerializeField] private Image[] _borders;

        private PolygonToolObject _polygon;

        private Popups.OptionsPopup _optionsPopup;

        private bool _baseInited;

        /// <summary>
        /// The guard keeps button and popup listeners from being added again on each SetEditMode
        /// call, which would stack duplicate handlers.
        /// </summary>
        private void InitBase() {
            if (_baseInited) return;
            _baseInited = true;
            
            _nameTrigger.SetHoverEvents(_editNameIconFader.SetVisible);
            _editNameIconFader.HideImmediate();
            
            _focusButton.onClick.AddListener(FocusPolygon);

            _exitButton.onClick.AddListener(ExitView);
            _optionsPopup = AppManagers.UiManager.Instance.Canvases.MainCanvas.PopupsContainer.GetPopup<Popups.OptionsPopup>();

            // The popup's contents are built by SetOptionsPopup when the trigger fires, so they
            // come from whichever polygon is current then.
            _optionsPopup.AddTrigger(_optionsButton.EnsureComponent<EventTrigger>(), SetOptionsPopup);
        }

        public void SetTheme(IUiStyle style) {
            _bg.color = style.UiActivePrimary;
            _nameInputField.StyleInputField(style, false);
            _editNameIcon.color = style.IconColor;
            _focusButton.StyleSelectable(style, DropdownStyle.Regular);
            
            _coordinatesDrawer.SetTheme(style);
            _DrawerContentBg.color = style.UiMedium;
            _coordinatesLayout.SetTheme(style);
            
            _optionsButton.SetSelectableColors(SelectableStyle.Icon);
            _exitButton.SetSelectableColors(SelectableStyle.Icon);

            _latLongHeaders.StyleText(TextType.Regular);
            
            foreach (var image in _borders) {
                image.color = style.IconColor.Alpha(.5f);
            }
        }

        /// <summary>
        /// Passing null only drops the old subscriptions and leaves the camera alone; FocusPolygon
        /// needs a polygon to read points from.
        /// </summary>
        public void SetEditMode(PolygonToolObject polygon) {
            InitBase();
            SubscribePolygon(polygon);
            if (polygon != null) {
                FocusPolygon();
            }
        }

        private void SubscribePolygon(PolygonToolObject polygon) {
            // The old polygon is unsubscribed before being replaced, so its events stop updating
            // this view.
            if (_polygon != null) {
                // ReSharper disable once DelegateSubtraction
                _polygon.Name.OnChanged -= SyncName;
                _polygon.OnPointsCollectionChanged -= SyncCoordinates;
                _polygon.OnAnyPointChange -= OnAnyGeometryChange;
                _polygon.PolygonMapObject.IsRemoved.OnTrue -= ExitView;
            }
            
            _polygon = polygon;
            if (polygon != null) {
                polygon.Name.OnChanged += SyncName;
                polygon.OnPointsCollectionChanged += SyncCoordinates;
                polygon.OnAnyPointChange += OnAnyGeometryChange;
                polygon.PolygonMapObject.IsRemoved.OnTrue += ExitView;

                // Events only report later changes, so the name and coordinates are synced once by
                // hand here.
                SyncName(polygon.Name);
                SyncCoordinates();
                // Clearing the listeners first keeps the previous polygon's Name.Set from still
                // receiving keystrokes.
                _nameInputField.onValueChanged.RemoveAllListeners();
                _nameInputField.onValueChanged.AddListener(polygon.Name.Set);
                
                _nameInputField.onEndEdit.RemoveAllListeners();
                _nameInputField.onEndEdit.AddListener((_ => {
                    SetEditName(false);
                }));
            }
            
            // This also runs with null, which makes the coordinates table drop its subscription to
            // the old polygon.
            _coordinatesLayout.Init(polygon);
        }

        private void ExitView() {
            // This is also bound to the map object's removal, so deleting the polygon elsewhere
            // closes this view.
            AppManagers.ToolsManager.Instance.ExitMapObjectEdit(true);
        }

        private void TrySaveChanges() {
            _polygon.SaveGeometryToMapObject();
        }

        private void SetEditName(bool edit) {
            if (edit) {
                EventSystem.current.SetSelectedGameObject(_nameInputField.gameObject);
                // A click outside the name field ends editing through the else branch below.
                InputHandler.Instance.SetClickOutside(() => SetEditName(false), _nameInputField.RectTr());
            } else {
                // Ending the edit commits the field's text to the polygon's name and hides the
                // edit icon.
                _polygon?.Name.Set(_nameInputField.text);
                _editNameIconFader.SetVisible(false);
            }
        }

        private void SyncName(string newName) {
            _nameInputField.text = newName;
            LayoutRebuilder.MarkLayoutForRebuild(_nameInputField.transform.parent.RectTr());
        }

        private void FocusPolygon() {
            var bounds = new BoundingBox(_polygon.GetDrawingData(System.Guid.NewGuid())).BoundsWorld;
            // The camera fits a rectangle spanning every point's world position projected onto the
            // x/z ground plane.
            bounds = RectExtensions.CreateFrom(_polygon.Points.Select(p => p.WorldPosition.ToVector2xz()));
            CameraManager.Instance.MoveToRect(bounds);
            
        }

        private void OnAnyGeometryChange() {
            // Save any change
            TrySaveChanges();
            
            // Deleting is allowed only while more than three points exist. With 4 points every row
            // can delete; with 3, none can, so the shape keeps at least a triangle.
            var pointCount = _polygon?.Points.Count() ?? 0;
            foreach (var polygonPoint in _polygon.Points) {
                // Enable/disable deletion based on the amount of points in the series (a point
                // has no row until the coordinates table shows it)
                polygonPoint.GeoPositionInput?.SetCanDelete(pointCount > 3);
            }
        }

        private void SyncCoordinates() {
            var pointCount = _polygon?.Points.Count() ?? 0;
            
            // Header
            var worldPositionValid = pointCount > 0;
            // The label reads "Coordinates (5)" for five points, and just "Coordinates" with none.
            _coordinatesDrawer.Header.Label.text = "Coordinates";
            if (worldPositionValid) _coordinatesDrawer.Header.Label.text += $" ({pointCount})";

            // Drawer contents
            const float bottomPadding = 25;
            const float headerHeight = 25;
            // Each point adds 25 to a 25 base, capped at 360. For example, 3 points give 100,
            // while 14 points give 375, which is capped to 360.
            var height = Mathf.Min(360, bottomPadding + headerHeight * pointCount);
            // Only the height is set; Vector2.up zeroes the x of sizeDelta.
            _coordinatesLayout.RectTr.sizeDelta = Vector2.up * height;

            var polygonExists = _polygon != null;
            _coordinatesLayout.gameObject.SetActive(polygonExists);
            
            // Rerunning the geometry handler updates the delete buttons for the new point count,
            // and it also saves the geometry.
            OnAnyGeometryChange();
        }
        
        private void SetOptionsPopup() {
            // Options are read from the map object each time the popup opens. Entries whose label
            // contains "Edit" are left out.
            _optionsPopup.Init(_polygon.PolygonMapObject.Options.Where(o => !o.Label.Contains("Edit")), Alignment.Left);
        }
    }
}
