/*
 * Map tool that draws one or more concentric radius circles around a GeoPoint center, with a
 * distance label. Update hit-tests circles against the mouse each frame and, on left press, grabs
 * the hovered one and hands the tool to InputHandler. EditStart logs an undo state. EditUpdate
 * sets the grabbed radius to the mouse distance and draws a dotted line from the center to the
 * cursor. EditEnd releases the grab. Circle objects and edit lines come from pools, and zoom or
 * center changes rescale all graphics by the camera-based BaseScale. RadiusRulerState snapshots
 * the center and radii for undo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MapObjects.GeoJson.Models;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.Map.MapTools.Interfaces;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Startup;
using Dorvorio.Undoables;
using GeoJSON.Net.Geometry;
using Mapbox.Utils;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.Map.MapTools
{
    public class RadiusRulerToolObject : ToolObject, IEditable
    {
        /// <summary>
        /// The scale is 2% of the map camera's orthographic size, e.g. size 500 gives BaseScale 10;
        /// it drives the label offset and size and the edit line width.
        /// </summary>
        readonly BaseOrthoScale _orthoScaler = new BaseOrthoScale(0.02f);

        bool _isEditable = true;

        TMP_Text _label;

        /// <summary>
        /// Internal so that RadiusRulerState can restore the center and report it as the revertable
        /// object.
        /// </summary>
        internal GeoPoint _geoPoint;
        readonly List<GeoRadiusObject> _segments = new List<GeoRadiusObject>();
        readonly List<LineRenderer> _editLines = new List<LineRenderer>();
        Pool<LineRenderer> _editLinePool;

        bool _isEditing;
        Pool<GeoRadiusObject> _radiusPool;
        GeoRadiusObject _hoveredSegment;
        GeoRadiusObject _grabbedSegment;

        public override ToolType ToolType => ToolType.RadiusRuler;
        float BaseScale => _orthoScaler.Value;

        public Vector3 WorldPosition { get => _geoPoint.WorldPosition; set => _geoPoint.SetWorldPosition(value); }
        public Vector2d GeoPosition { get => _geoPoint.GeoPosition; set => _geoPoint.SetGeoPosition(value); }

        /// <summary>
        /// Created on first use. New segments are parented to this tool at local zero; segments are
        /// activated when taken and deactivated and cleared when returned.
        /// </summary>
        Pool<GeoRadiusObject> RadiusObjectPool => _radiusPool ?? (_radiusPool = new Pool<GeoRadiusObject>(
            () =>
            {
                var geoRadiusObject = new GameObject("Radius segment").AddComponent<GeoRadiusObject>().InitBase();
                geoRadiusObject.transform.SetParent(transform);
                geoRadiusObject.transform.localPosition = Vector3.zero;
                return geoRadiusObject;
            },
            i => { i.gameObject.SetActive(true); },
            i => { i.gameObject.SetActive(false); i.Clear(); }
        ));

        public IEnumerable<double> SegmentRadiuses => _segments.Select(s => s.Radius.Value);

        /// <summary>
        /// Includes idle pooled lines as well as active ones, so theme and width changes reach
        /// lines not currently drawn. Before Init creates the pool, only the active list is used.
        /// </summary>
        IEnumerable<LineRenderer> AllEditLines => _editLinePool?.GetAllPooled().Union(_editLines) ?? _editLines;

        public RadiusRulerToolObject Init(bool drawingRadius = false, bool showPoint = true)
        {
            _geoPoint = gameObject.AddComponent<GeoPoint>().Init(showPoint);

            // One segment with radius 0. This runs before the label and edit-line pool exist,
            // which is why RefreshLabel and TryUpdateEditLine guard against them being missing.
            SetRadiusSegments(new double[1]);

            Name.Value = "Radius ruler";

            transform.ResetLocalPositionY();

            _editLinePool = new Pool<LineRenderer>(() => AppManagers.ToolsManager.InitLineRenderer(new GameObject("LineRenderer_edit").AddComponent<LineRenderer>(),
                transform, Dorvorio.Pres.Managers.LineRendererMaterialType.Dotted), i => i.gameObject.SetActive(true), i => i.gameObject.SetActive(false));

            _label = AppManagers.ToolsManager.NewLabel(gameObject, Vector3.up * BaseScale, "Radius: 0km");
            _label.alignment = TextAlignmentOptions.Top;
            _label.transform.localScale = Vector3.one;
            _label.transform.ResetLocalPositionY();

            // When drawing a new radius, the first segment is grabbed and edit mode starts at
            // once, so the first drag sets its size.
            if (drawingRadius)
            {
                _grabbedSegment = _segments[0];
                InputHandler.Instance.SetToEdit(this);
            }

            _geoPoint.OnPositionUpdate += PositionUpdated;

            // This subscription is removed again in ResetVertex, which OnDestroy calls.
            CameraManager.Instance.OnZoomChanged += UpdateGraphics;
            UpdateGraphics();

            _geoPoint.OnSetTheme += SetTheme;
            SetTheme(ApplicationSettings.Theme);

            return this;
        }

        public void SetTheme(ITheme theme)
        {
            _label.color = theme.UiStyle.UiMainFontColor;
            _label.font = theme.MapStyle.BoldLabelFont;
            foreach (GeoRadiusObject geoRadiusObject in _segments)
            {
                geoRadiusObject.SetTheme(theme.UiStyle);
            }

            foreach (var line in AllEditLines)
            {
                line.SetColor(AppManagers.ToolsManager.EditLineColor);
            }
        }

        public void EditStart()
        {
            _isEditing = true;
            AppManagers.UndoManager.Instance.LogRevertableState(new RadiusRulerState(this));
            // An edit that starts without a grabbed segment defaults to the first one.
            if (_grabbedSegment == null)
            {
                _grabbedSegment = _segments[0];
            }
        }

        public void EditEnd()
        {
            _isEditing = false;
            _grabbedSegment?.SetIsEditing(false);
            _grabbedSegment = null;

            _editLines.ReturnToPoolAndClear(_editLinePool);
        }

        public void EditUpdate()
        {
            // The radius follows the geo distance from center to cursor on every frame of the
            // edit; releasing the left button finishes it.
            _grabbedSegment.Radius.Value = GetMouseToCenterDistance();
            TryUpdateEditLine();

            if (InputHandler.Input.MouseLeft.IsJustReleased)
            {
                InputHandler.Instance.FinishEdit();
            }
        }

        public void Update()
        {
            if (!_isEditable) return;

            // Hover testing pauses while this ruler or its center point is being edited.
            if (_isEditing || _geoPoint.IsEditing) return;

            _hoveredSegment = null;
            // Off the map, every circle loses its hover state.
            if (InputHandler.MouseSpace != InputHandler.Space.OverMap)
            {
                foreach (GeoRadiusObject geoRadius in _segments)
                {
                    geoRadius.SetHovered(false);
                }

                return;
            }

            // If several circles are within reach, the last one in the list becomes the hovered
            // one.
            foreach (GeoRadiusObject segment in _segments)
            {
                bool isHovered = HoversRadius(segment.Radius);
                segment.SetHovered(isHovered);
                if (isHovered)
                {
                    _hoveredSegment = segment;
                }
            }

            if (_hoveredSegment && InputHandler.Input.MouseLeft.IsJustPressed)
            {
                _grabbedSegment = _hoveredSegment;
                InputHandler.Instance.SetToEdit(this);
            }
        }

        bool HoversRadius(double radius)
        {
            // Converts the gap between the mouse distance and this radius into a world length,
            // then projects the world origin and a point that far along x to the screen. The
            // circle counts as hovered when the two screen points are under 10 pixels apart. E.g.
            // mouse 5.2 against radius 5 gives a 0.2 gap; if that spans 8 pixels, it is hovered.
            var distanceToDiffWorldPos = RulerExtensions.GeoToWorldLength(GetMouseToCenterDistance() - radius, GeoPosition);
            Camera cam = CameraManager.Instance.MapCamera.Camera;
            return Mathf.Abs(Vector2.Distance(cam.WorldToScreenPoint(Vector3.zero), cam.WorldToScreenPoint(Vector3.right * distanceToDiffWorldPos))) < 10;
        }

        /// <summary>
        /// Returns the distance from the rulers center point to the mouse
        /// </summary>
        double GetMouseToCenterDistance()
        {
            return RulerExtensions.GetGeoDistance(GeoPosition, InputHandler.MousePositionLatLong);
        }

        public void SetRadiusSegments(IEnumerable<double> radiuses)
        {
            // Materialises the input once so it is not enumerated twice.
            var geoRadiuses = radiuses as double[] ?? radiuses.ToArray();
            var radiusCount = geoRadiuses.Length;
            // Segments are only swapped out when the count changes; otherwise the existing objects
            // are reused. E.g. going from [0] to [2, 5] returns one segment and takes two.
            if (_segments.Count != radiusCount)
            {
                _segments.ReturnToPoolAndClear(RadiusObjectPool);
                for (int i = 0; i < radiusCount; i++)
                {
                    _segments.Add(RadiusObjectPool.Get());
                }
            }

            for (var i = 0; i < geoRadiuses.Length; i++)
            {
                var radius = geoRadiuses[i];
                var segment = _segments[i];
                segment.Radius.Value = radius;
                // Events are cleared before RefreshLabel is subscribed again, so a reused segment
                // keeps a single label handler.
                segment.ClearEvents();
                segment.Radius.OnValueChanged += RefreshLabel;
            }

            // Centers every segment on the GeoPoint and rescales the graphics.
            PositionUpdated();
        }

        void PositionUpdated()
        {
            foreach (GeoRadiusObject segment in _segments)
            {
                segment.Position.Value = GeoPosition;
            }

            UpdateGraphics();
        }

        void UpdateGraphics()
        {
            _geoPoint.UpdateOrthoScale();
            TryUpdateEditLine();
            foreach (GeoRadiusObject segment in _segments)
            {
                segment.UpdateOrthoScale();
            }

            RefreshLabel();
        }

        void TryUpdateEditLine()
        {
            // Returns early during the Init call to SetRadiusSegments, before the pool is created.
            if (_editLinePool == null) return;

            foreach (var line in AllEditLines)
            {
                line.widthMultiplier = BaseScale;
                // The texture tiling is the inverse of the width, so the dotted pattern scales
                // with the line; e.g. width 10 gives tiling 0.1.
                line.material.mainTextureScale = new Vector2(1 / line.widthMultiplier, 1);
            }

            // The center-to-cursor line is only drawn during an edit.
            if (_isEditing)
                RulerExtensions.DrawPath(new[] { GeoPosition, InputHandler.MousePositionLatLong },
                    _editLinePool, _editLines);
        }

        void RefreshLabel()
        {
            // The label is still null during the first SetRadiusSegments call in Init.
            if (!_label || !_label.gameObject.activeSelf) return;

            // Only the first segment's radius is shown, rounded to three decimals (1.23456 becomes
            // 1.235); with no segments, it shows 0 km.
            var radius = _segments.FirstOrDefault()?.Radius.Value ?? 0;
            _label.text = $"{Math.Round(radius, 3)} km";
            _label.transform.localScale = Vector3.one * BaseScale;
        }

        public void SetEditable(bool isEditable)
        {
            _isEditable = isEditable;
            _geoPoint.SetIsEditable(isEditable);
        }

        public bool CanSetToEdit() => true;

        public void ResetVertex()
        {
            // If InputHandler or MapManager is already gone, nothing is unsubscribed or moved.
            if (!InputHandler.Instance || !AppManagers.MapManager.Instance) return;

            CameraManager.Instance.OnZoomChanged -= UpdateGraphics;
            _geoPoint.SetGeoPosition(Vector2d.zero);
        }

        public override GeoJSON.Net.Geometry.IGeometryObject GetGeometry()
        {
            Vector2d geoPosition = _geoPoint.GeoPosition;
            // Exports only the center; the radii travel separately in GetCustomProperties.
            return new GeoJSON.Net.Geometry.Point(new Position(geoPosition.x, geoPosition.y));
        }

        public override Dictionary<string, object> GetCustomProperties()
        {
            // Radii are stored as a JSON array string under "RadiusSegments", e.g. "[2.0,5.0]".
            var radiuses = JsonConvert.SerializeObject(SegmentRadiuses.ToArray());
            return new Dictionary<string, object>()
            {
                { "RadiusSegments", radiuses }
            };
        }

        public void OnDestroy()
        {
            ResetVertex();
        }
    }

    class RadiusRulerState : IRevertableState
    {
        readonly RadiusRulerToolObject _rulerVertex;
        readonly Vector2d _geoPosition;
        readonly IEnumerable<double> _geoRadiuses;

        /// <summary>
        /// The undo target is the center GeoPoint, not the ruler itself.
        /// </summary>
        public IRevertableObject RevertableObject => _rulerVertex._geoPoint;

        internal RadiusRulerState(RadiusRulerToolObject rulerVertex)
        {
            _rulerVertex = rulerVertex;
            _geoPosition = rulerVertex.GeoPosition;
            // ToArray copies the radii, so later edits do not change this snapshot.
            _geoRadiuses = rulerVertex.SegmentRadiuses.ToArray();
        }

        public IRevertableState SetState()
        {
            // Captures the ruler's current state before restoring, so the change can be redone.
            var currentState = new RadiusRulerState(_rulerVertex);
            _rulerVertex._geoPoint.SetGeoPosition(_geoPosition);
            _rulerVertex.SetRadiusSegments(_geoRadiuses);
            return currentState;
        }

        public bool CancelState()
        {
            // True once the ruler has been destroyed, so the state is discarded.
            return !_rulerVertex;
        }
    }
}
