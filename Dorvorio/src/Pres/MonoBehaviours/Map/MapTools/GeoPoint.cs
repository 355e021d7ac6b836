/*
 * A single draggable geo position for map tools. GeoPosition is the stored value, and every move
 * goes through SetGeoPosition, which places the transform via MapManager and raises
 * OnPositionUpdate. Init must run first, since it creates the scaled child visual and forwards
 * theme changes to OnSetTheme. Each frame, Update hands the point to InputHandler when the left
 * button is pressed near it. EditStart logs the current state for undo, EditUpdate follows the
 * mouse and asks InputHandler to finish on release, and EditEnd clears IsEditing.
 */
using System;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.Map.MapTools.Interfaces;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Views.PolygonEditView;
using Dorvorio.Pres.Theme;
using Dorvorio.Startup;
using Dorvorio.Undoables;
using JetBrains.Annotations;
using Mapbox.Utils;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Map.MapTools
{
    /// <summary>
    /// One geo position of a map tool, placed on the 2D map. A shown, editable point can be
    /// dragged with the mouse; each drag is logged for undo.
    /// </summary>
    public class GeoPoint : MonoBehaviour, IRevertableObject, IEditable
    {
        /// <summary>Pointer distance in screen pixels within which the point can be grabbed.</summary>
        private const float GrabDistance = 10f;

        private readonly BaseOrthoScale _orthoScaler = new BaseOrthoScale(0.01f);
        private Transform _visual;
        private bool _showPoint;
        private bool _isEditable = true;
        private Action<ITheme> _setThemeAction;

        public Vector2d GeoPosition { get; private set; }
        public Vector3 WorldPosition => transform.position;
        public bool IsEditing { get; private set; }

        /// <summary>The coordinates row showing this point, when the point is listed in one.</summary>
        public GeoPositionInput GeoPositionInput { get; set; }

        public Action OnPositionUpdate;
        public Action<ITheme> OnSetTheme;

        public GeoPoint Init(bool showPoint)
        {
            _showPoint = showPoint;
            _visual = new GameObject("Point").transform;
            _visual.SetParent(transform, false);
            _visual.gameObject.SetActive(showPoint);
            // Kept in a field so OnDestroy can remove the very delegate instance that was added.
            _setThemeAction = theme => OnSetTheme?.Invoke(theme);
            ApplicationSettings.OnSetTheme += _setThemeAction;
            UpdateOrthoScale();
            return this;
        }

        public void SetGeoPosition(Vector2d geoPosition)
        {
            GeoPosition = geoPosition;
            // The transform is set before OnPositionUpdate, so listeners reading WorldPosition see
            // the new place.
            transform.position = MapManager.Instance.GeoToWorldPosition(geoPosition);
            OnPositionUpdate?.Invoke();
        }

        public void SetWorldPosition(Vector3 worldPosition)
        {
            // World positions are turned into geo first, so GeoPosition stays the stored value and
            // the transform is re-placed from it.
            SetGeoPosition(MapManager.Instance.WorldToGeoPosition(worldPosition));
        }

        public void SetIsEditable(bool isEditable)
        {
            _isEditable = isEditable;
        }

        /// <summary>Keeps the point the same size on screen at every zoom.</summary>
        public void UpdateOrthoScale()
        {
            _visual.localScale = Vector3.one * _orthoScaler.Value;
        }

        public IRevertableState GetState() => new GeoPointsState(new[] { this });

        public bool IsHovered()
        {
            var cam = CameraManager.Instance.MapCamera.Camera;
            // The point's world position is projected to screen pixels and compared with the
            // mouse; a point at (400, 300) with the mouse at (406, 308) is exactly 10 pixels away
            // and does not count.
            return Vector2.Distance(cam.WorldToScreenPoint(WorldPosition), InputHandler.MousePosition) < GrabDistance;
        }

        public bool CanSetToEdit() => _showPoint && _isEditable;

        public void EditStart()
        {
            IsEditing = true;
            // Logged before the first move, so undoing restores the position from before the drag.
            UndoManager.Instance.LogRevertableState(GetState());
        }

        public void EditUpdate()
        {
            SetGeoPosition(InputHandler.MousePositionLatLong);
            if (InputHandler.Input.MouseLeft.IsJustReleased)
                InputHandler.Instance.FinishEdit();
        }

        public void EditEnd()
        {
            IsEditing = false;
        }

        [UsedImplicitly]
        private void Update()
        {
            // Hidden, locked or already-edited points, and presses outside the map, never start an
            // edit.
            if (!_showPoint || !_isEditable || IsEditing || InputHandler.MouseSpace != InputHandler.Space.OverMap)
                return;

            if (InputHandler.Input.MouseLeft.IsJustPressed && IsHovered())
                InputHandler.Instance.SetToEdit(this);
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            // Null when Init never ran, so there is nothing to remove.
            if (_setThemeAction != null)
                ApplicationSettings.OnSetTheme -= _setThemeAction;
        }
    }
}
