/*
 * Keeps a set of LineRenderers tracing the object's geo points and lets the user edit those points
 * on the map. InitBase hooks point changes to RedrawLines and zoom changes to DirtyOrthoGraphics,
 * which defers UpdateOrthoGraphics to the next frame so line widths, point scales and label size
 * follow the zoom. Each frame Update watches whether any point is being dragged, raising
 * OnEditStart and OnEditEnd on the changes. When new points are shown, a left press near a segment
 * becomes an inserted point handed to the input handler for dragging. CurrentEditType tells edit
 * listeners whether the edit moves, adds or removes points, and goes back to Move when an edit
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.Managers;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.Utils;
using Dorvorio.Undoables;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Map.MapTools
{
    /// <summary>
    /// A tool object drawn as a line through its points, closed when LoopLine is set. Points can
    /// be dragged; unless HideNewPoints is set, pressing on a segment inserts a point there and
    /// drags it.
    /// </summary>
    public abstract class LineToolObjectBase : AbstractGeoPointObject, IRevertableObject
    {
        /// <summary>
        /// Kind of the edit in progress, read by OnEditStart and OnEditEnd listeners through
        /// CurrentEditType.
        /// </summary>
        public enum EditType
        {
            Move,
            Additive,
            Subtractive
        }

        /// <summary>
        /// Grab distance in screen pixels, compared against DistanceToSegment on screen coordinates
        /// so it stays the same at any zoom.
        /// </summary>
        private const float SegmentGrabDistance = 10f;

        /// <summary>
        /// Supplies the zoom-dependent scale applied in UpdateOrthoGraphics.
        /// </summary>
        private readonly BaseOrthoScale _orthoScaler = new BaseOrthoScale(0.005f);
        private readonly List<LineRenderer> _lines = new List<LineRenderer>();
        /// <summary>
        /// Kept so lines created later by LineCount get the same material; while null, new lines
        /// keep the material InitLineRenderer gave them.
        /// </summary>
        private Material _lineMaterial;
        private bool _loopLine;
        /// <summary>
        /// Editing state seen on the previous frame, so Update raises OnEditStart and OnEditEnd
        /// only when it changes.
        /// </summary>
        private bool _wasEditing;
        /// <summary>
        /// Key for InputHandler.CallNextFrameId, built in InitBase from the instance id so each
        /// object has its own key.
        /// </summary>
        private string _dirtyId;

        public TMP_Text Label { get; private set; }
        /// <summary>
        /// Defaults to true, which turns off inserting points by pressing on a segment.
        /// </summary>
        public bool HideNewPoints { get; set; } = true;
        public EditType CurrentEditType { get; private set; }

        public Action OnEditStart;
        public Action OnEditEnd;

        protected abstract int MinPointsCount { get; }

        public bool LoopLine
        {
            get => _loopLine;
            // Redraws at once so every line's loop flag follows the new value.
            set
            {
                _loopLine = value;
                RedrawLines();
            }
        }

        /// <summary>How many lines trace the points, all with LineMaterial.</summary>
        public int LineCount
        {
            get => _lines.Count;
            set
            {
                // Growing adds lines parented to this object, each given the stored material if
                // there is one.
                while (_lines.Count < value)
                {
                    var line = ToolsManager.InitLineRenderer(new GameObject("Line").AddComponent<LineRenderer>(), transform, LineRendererMaterialType.Solid);
                    if (_lineMaterial != null)
                        line.material = _lineMaterial;
                    _lines.Add(line);
                }

                // Shrinking destroys lines from the end, so the lines kept stay in order; either
                // way the redraw below gives all lines the current points.
                while (_lines.Count > value)
                {
                    Destroy(_lines[_lines.Count - 1].gameObject);
                    _lines.RemoveAt(_lines.Count - 1);
                }

                RedrawLines();
            }
        }

        public Material LineMaterial
        {
            get => _lineMaterial;
            set
            {
                // Replaces the material on every existing line; lines added later pick it up in
                // LineCount.
                _lineMaterial = value;
                foreach (var line in _lines)
                    line.material = value;
            }
        }

        /// <summary>
        /// Falls back to the tools manager's base colour while no material is set.
        /// </summary>
        public Color LineColor => _lineMaterial != null ? _lineMaterial.color : ToolsManager.BaseLineColor;

        /// <summary>Needs the map camera: creates the label and starts following zoom changes.</summary>
        protected void InitBase()
        {
            // Must run before DirtyOrthoGraphics, which passes this key.
            _dirtyId = $"LineToolOrtho{GetInstanceID()}";
            Label = ToolsManager.NewLabel(gameObject, Vector3.zero, Name.Value);
            // Keeps the label text in step with later renames.
            Name.OnChanged += name => Label.text = name;

            OnAnyPointChange += RedrawLines;
            // Unsubscribed in OnDestroy.
            CameraManager.Instance.OnZoomChanged += DirtyOrthoGraphics;
        }

        public IEnumerable<Vector3> GetPointsVector3(bool closed)
        {
            // With closed and LoopLine both set, the first position is appended again, so three
            // points give four positions ending where they began; an empty list stays empty.
            var positions = Points.Select(p => p.WorldPosition).ToList();
            if (closed && LoopLine && positions.Count > 0)
                positions.Add(positions[0]);
            return positions;
        }

        /// <summary>The points on the map as (x, z).</summary>
        public IEnumerable<Vector2> GetPointsVector2() => Points.Select(p => new Vector2(p.WorldPosition.x, p.WorldPosition.z));

        /// <summary>Updates the zoom-dependent sizes on the next frame.</summary>
        public void DirtyOrthoGraphics()
        {
            InputHandler.Instance.CallNextFrameId(_dirtyId, UpdateOrthoGraphics);
        }

        public IRevertableState GetState() => new GeoPointsState(Points);

        /// <summary>Removing a point is a subtractive edit.</summary>
        public override void RemovePoint(GeoPoint point)
        {
            // Set before OnEditStart and reset to Move after OnEditEnd, so listeners of both calls
            // see Subtractive.
            CurrentEditType = EditType.Subtractive;
            OnEditStart?.Invoke();
            base.RemovePoint(point);
            OnEditEnd?.Invoke();
            CurrentEditType = EditType.Move;
        }

        private void UpdateOrthoGraphics()
        {
            // The deferred call can arrive after the object was destroyed; Unity's overloaded bool
            // check is false then.
            if (!this)
                return;

            var scale = _orthoScaler.Value;
            foreach (var line in _lines)
                line.widthMultiplier = scale;
            foreach (var point in Points)
                point.UpdateOrthoScale();
            // The label scales at four times the line width multiplier: a scale of 0.5 gives a
            // label scale of 2.
            if (Label)
                Label.transform.localScale = Vector3.one * scale * 4;
        }

        private void RedrawLines()
        {
            // Lines get the open point list and close the shape through their loop flag, not
            // through a repeated first point.
            var positions = GetPointsVector3(false).ToArray();
            foreach (var line in _lines)
            {
                line.loop = LoopLine;
                line.SetPoints(positions);
            }

            if (Label && positions.Length > 0)
                Label.transform.position = positions[0];
        }

        [UsedImplicitly]
        private void Update()
        {
            // A drag on any one point counts as editing the whole object.
            var isEditing = Points.Any(p => p.IsEditing);
            // Edges only: OnEditStart fires on the first frame a drag begins, OnEditEnd on the
            // first frame none is left, which also resets an Additive type set by an insertion.
            if (isEditing != _wasEditing)
            {
                _wasEditing = isEditing;
                if (isEditing)
                {
                    OnEditStart?.Invoke();
                }
                else
                {
                    OnEditEnd?.Invoke();
                    CurrentEditType = EditType.Move;
                }
            }

            // No insertion while new points are hidden, while a point is being dragged, or when
            // the pointer is not over the map.
            if (HideNewPoints || isEditing || InputHandler.MouseSpace != InputHandler.Space.OverMap)
                return;
            if (!InputHandler.Input.MouseLeft.IsJustPressed)
                return;

            TryInsertPointAtMouse();
        }

        /// <summary>
        /// Inserts a point where the pointer presses on a segment and starts dragging it; a press
        /// on a point is that point's own drag.
        /// </summary>
        private void TryInsertPointAtMouse()
        {
            // A press on an existing point is left to that point's own drag.
            if (Points.Any(p => p.IsHovered()))
                return;

            var cam = CameraManager.Instance.MapCamera.Camera;
            var points = Points.ToList();
            // An open line of n points has n-1 segments; a loop has n, the last joining point n-1
            // back to point 0 through the modulo. With 3 points an open line checks 0-1 and 1-2, a
            // loop also 2-0; no points on an open line gives -1 and no checks.
            var segmentCount = LoopLine ? points.Count : points.Count - 1;
            for (var i = 0; i < segmentCount; i++)
            {
                // Both ends go to screen space so the grab distance is measured in pixels.
                Vector2 a = cam.WorldToScreenPoint(points[i].WorldPosition);
                Vector2 b = cam.WorldToScreenPoint(points[(i + 1) % points.Count].WorldPosition);
                if (DistanceToSegment(InputHandler.MousePosition, a, b) > SegmentGrabDistance)
                    continue;

                // Only the first segment within reach takes the press. The type is set before the
                // points change so the edit that follows reports Additive; the new point goes
                // right after the segment's start, at the pointer's geo position, and is then
                // handed over to be dragged.
                CurrentEditType = EditType.Additive;
                var positions = points.Select(p => p.GeoPosition).ToList();
                positions.Insert(i + 1, InputHandler.MousePositionLatLong);
                SetPoints(positions);
                InputHandler.Instance.SetToEdit(Points.ElementAt(i + 1));
                return;
            }
        }

        /// <summary>
        /// Projects p onto segment ab, clamping t to 0..1 so points past an end measure to that
        /// end; a zero-length segment uses t = 0, the distance to a. With a (0,0), b (10,0): p
        /// (5,3) gives t 0.5 and distance 3; p (13,4) gives t 1.3, clamped to 1, and distance 5
        /// from b.
        /// </summary>
        private static float DistanceToSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            var ab = b - a;
            var t = ab.sqrMagnitude == 0 ? 0 : Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude);
            return Vector2.Distance(p, a + ab * t);
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            // The camera manager may already be gone by the time this object is destroyed, so it
            // is checked before unsubscribing.
            if (CameraManager.IsInitialized && CameraManager.Instance)
                CameraManager.Instance.OnZoomChanged -= DirtyOrthoGraphics;
        }
    }
}
