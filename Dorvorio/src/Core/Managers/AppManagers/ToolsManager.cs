using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Watchables;
using Dorvorio.IO.ApplicationSettings;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.Input.Tools;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.Managers;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.Map.MapTools;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using JetBrains.Annotations;
using Mapbox.Utils;
using TMPro;
using UnityEngine;

namespace Dorvorio.Core.Managers.AppManagers
{
    /// <summary>
    /// Runs the map tools: the active tool's start action fires when the mouse is pressed or
    /// released over the map, as the tool asks. Holds the drawing in progress, the rulers, the
    /// custom polygons layer and the polygon being edited, and saves rulers and polygons to the
    /// user's data settings.
    /// </summary>
    public class ToolsManager : AbstractManager
    {
        /// <summary>Screen pixels the mouse moves before a drag draw adds the next point.</summary>
        private const float DragDrawPointSpacing = 8f;

        private static ToolsManager _instance;
        public static ToolsManager Instance => GetInstance(ref _instance);

        public static Color BaseLineColor => ApplicationSettings.Theme.UiStyle.UiMainFontColor;
        public static Color EditLineColor => ApplicationSettings.Theme.UiStyle.UiOrange;

        public readonly BoolWatchable IsInEditMode = new BoolWatchable();
        public Action<DorvorioTool> OnNewToolReady;

        private IDataSettings _dataSettings;
        private DorvorioTool _activeTool;
        private LineToolObjectBase _drawing;
        private bool _dragDrawing;
        private Vector2 _lastDragPoint;
        private PolygonToolObject _editedPolygon;
        private readonly List<RadiusRulerToolObject> _radiusRulers = new List<RadiusRulerToolObject>();
        private readonly List<LinearRulerToolObject> _linearRulers = new List<LinearRulerToolObject>();

        /// <summary>The layer the custom polygons are drawn into.</summary>
        public MapObjectSubLayer PolygonsLayer =>
            (ContentManager.Instance.CustomPolygonsContent?.Layer as MapObjectMainLayer)?.ChildMapObjectLayers.FirstOrDefault();

        protected override void Init()
        {
            InputHandler.Instance.OnCancel += CancelTool;
            // With no tool active, a click on the map selects what lies under the pointer.
            InputHandler.OnMapClick += () =>
            {
                if (_activeTool == null)
                    SelectionManager.Instance.PointSelection(InputHandler.MousePosition, false);
            };
        }

        #region Tools

        public void ActivateTool(DorvorioTool tool)
        {
            CancelTool();
            _activeTool = tool;
            OnNewToolReady?.Invoke(tool);
        }

        /// <summary>Drops the active tool and any drawing in progress.</summary>
        public void CancelTool()
        {
            if (_drawing)
                Destroy(_drawing.gameObject);
            _drawing = null;
            _dragDrawing = false;

            var tool = _activeTool;
            _activeTool = null;
            if (tool == null)
                return;

            tool.OnCancel?.Invoke();
            OnNewToolReady?.Invoke(new IdleTool());
        }

        /// <summary>The active tool finished one use and is ready for the next.</summary>
        public void FinishTool()
        {
            if (_activeTool != null)
                OnNewToolReady?.Invoke(_activeTool);
        }

        [UsedImplicitly]
        private void Update()
        {
            var input = InputHandler.Input;
            if (_activeTool == null || input == null)
                return;

            if (_drawing)
                UpdateDrawing();

            if (!InputHandler.IsOverMap)
                return;

            var start = _activeTool.StartInput == StartActionInput.OnPress
                ? input.MouseLeft.IsJustPressed
                : input.MouseLeft.IsJustReleased && InputHandler.IsNonDrag;
            if (start)
                _activeTool.StartToolAction?.Invoke();
        }

        /// <summary>Click draw: each click adds a corner, a double click closes the polygon.</summary>
        public void ReadyClickDrawTool() => ClickDraw(() => NewToolObject<PolygonToolObject>("New polygon").Init());

        /// <summary>Ruler: each click adds a point, a double click ends the ruler.</summary>
        public void ReadyRulerTool() => ClickDraw(() => NewToolObject<LinearRulerToolObject>("Ruler").Init());

        /// <summary>Drag draw: the polygon follows the mouse from press to release.</summary>
        public void ReadyDragDrawTool()
        {
            if (_drawing)
                return;

            _drawing = NewToolObject<PolygonToolObject>("New polygon").Init();
            _drawing.AddPoint(InputHandler.MousePositionLatLong);
            _lastDragPoint = InputHandler.MousePosition;
            _dragDrawing = true;
        }

        /// <summary>Radius ruler: a new ruler centred at the mouse, its radius set by dragging.</summary>
        public void ReadyRadiusRulerTool()
        {
            var ruler = NewToolObject<RadiusRulerToolObject>("Radius ruler").Init(drawingRadius: true);
            ruler.GeoPosition = InputHandler.MousePositionLatLong;
            _radiusRulers.Add(ruler);
            DirtySaveAllTools();
        }

        private void ClickDraw(Func<LineToolObjectBase> create)
        {
            var mousePosition = InputHandler.MousePositionLatLong;
            if (!_drawing)
            {
                // The last point follows the mouse until the next click places it.
                _drawing = create();
                _drawing.AddPoint(mousePosition);
                _drawing.AddPoint(mousePosition);
                return;
            }

            if (InputHandler.Input.MouseLeft.IsJustDoubleReleased)
            {
                // The double click's first click already placed this corner.
                _drawing.RemovePoint(_drawing.Points.Last());
                FinishDrawing();
                return;
            }

            _drawing.AddPoint(mousePosition);
        }

        private void UpdateDrawing()
        {
            if (!_dragDrawing)
            {
                _drawing.Points.Last().SetGeoPosition(InputHandler.MousePositionLatLong);
                return;
            }

            if (InputHandler.Input.MouseLeft.IsJustReleased)
            {
                FinishDrawing();
                return;
            }

            if ((InputHandler.MousePosition - _lastDragPoint).magnitude < DragDrawPointSpacing)
                return;

            _lastDragPoint = InputHandler.MousePosition;
            _drawing.AddPoint(InputHandler.MousePositionLatLong);
        }

        /// <summary>
        /// A drawn polygon becomes a custom polygon map object; a ruler stays as it is. Shapes
        /// with too few points are dropped.
        /// </summary>
        private void FinishDrawing()
        {
            var drawing = _drawing;
            _drawing = null;
            _dragDrawing = false;

            switch (drawing)
            {
                case PolygonToolObject polygon:
                    if (polygon.Points.Count() >= 3)
                        AddCustomPolygon(polygon.GetDrawingData(Guid.NewGuid()));
                    Destroy(polygon.gameObject);
                    break;
                case LinearRulerToolObject ruler when ruler.Points.Count() >= 2:
                    _linearRulers.Add(ruler);
                    break;
                default:
                    Destroy(drawing.gameObject);
                    break;
            }

            DirtySaveAllTools();
            FinishTool();
        }

        private T NewToolObject<T>(string name) where T : ToolObject
        {
            var toolObject = new GameObject(name).AddComponent<T>();
            toolObject.transform.SetParent(transform, true);
            toolObject.Layer = ContentManager.Instance.RulersContent?.Layer;
            return toolObject;
        }

        #endregion

        #region Custom polygons

        private GenericPolygonMapObject AddCustomPolygon(GeoJSON.Net.Feature.Feature feature)
        {
            var dataType = Shared.Models.Internal.DataManagement.DataType.CustomPolygon.ToString();
            feature.Properties["DataType"] = dataType;
            if (!feature.Properties.ContainsKey("ContentType"))
                feature.Properties["ContentType"] = dataType;
            var polygon = new GenericPolygonMapObject(feature, PolygonsLayer);
            PolygonsLayer.AddMapObjects(new MapObject[] { polygon });
            return polygon;
        }

        /// <summary>Opens the polygon edit view on the polygon; the map object hides meanwhile.</summary>
        public void SetPolygonMapObjectToEdit(GenericPolygonMapObject polygonMapObject)
        {
            ExitMapObjectEdit(false);
            CancelTool();

            _editedPolygon = NewToolObject<PolygonToolObject>(polygonMapObject.NameRef).Init(polygonMapObject);
            polygonMapObject.SetToEditMode(true);
            IsInEditMode.Value = true;
            UiManager.Instance.Canvases.MainCanvas.PolygonEditView.SetToEdit(_editedPolygon);
        }

        public void ExitMapObjectEdit(bool save)
        {
            if (!_editedPolygon)
                return;

            var polygon = _editedPolygon;
            _editedPolygon = null;
            if (save)
                polygon.SaveGeometryToMapObject();

            polygon.PolygonMapObject.SetToEditMode(false);
            Destroy(polygon.gameObject);
            IsInEditMode.Value = false;
            UiManager.Instance.Canvases.MainCanvas.PolygonEditView.SetToEdit(null);

            if (save)
                DirtySaveAllTools();
        }

        #endregion

        #region Saving

        /// <summary>Restores the rulers and custom polygons saved in the data settings.</summary>
        public void LoadTools(IDataSettings dataSettings)
        {
            _dataSettings = dataSettings;

            foreach (var data in dataSettings.RadiusRulers)
            {
                var ruler = NewToolObject<RadiusRulerToolObject>(data.Name).Init();
                ruler.Name.Value = data.Name;
                ruler.GeoPosition = data.Position;
                ruler.SetRadiusSegments(data.RadiusSegments);
                _radiusRulers.Add(ruler);
            }

            foreach (var data in dataSettings.LinearRulers)
            {
                var ruler = NewToolObject<LinearRulerToolObject>(data.Name).Init();
                ruler.Name.Value = data.Name;
                ruler.SetPoints(data.Positions.ToList());
                _linearRulers.Add(ruler);
            }

            foreach (var feature in dataSettings.CustomPolygons)
                AddCustomPolygon(feature);
        }

        /// <summary>Saves all rulers and custom polygons on the next frame.</summary>
        public void DirtySaveAllTools()
        {
            InputHandler.Instance.CallNextFrameId(nameof(SaveAllTools), SaveAllTools);
        }

        private void SaveAllTools()
        {
            if (_dataSettings == null)
                return;

            _radiusRulers.RemoveAll(r => !r);
            _linearRulers.RemoveAll(r => !r);

            _dataSettings.RadiusRulers = _radiusRulers.Select(r => new Models.ApplicationSettings.Tools.RadiusRulerData
            {
                Name = r.Name.Value,
                Position = r.GeoPosition,
                RadiusSegments = r.SegmentRadiuses.ToArray()
            }).ToArray();
            _dataSettings.LinearRulers = _linearRulers.Select(r => new Models.ApplicationSettings.Tools.LinearRulerData
            {
                Name = r.Name.Value,
                Positions = r.Points.Select(p => p.GeoPosition).ToArray()
            }).ToArray();
            _dataSettings.CustomPolygons = PolygonsLayer?.MapObjects.Select(m => m.Feature).ToArray() ?? new GeoJSON.Net.Feature.Feature[0];
        }

        #endregion

        #region Drawing helpers

        /// <summary>Sets a line up for a tool object: parent, world space, and a solid or dotted material.</summary>
        public static LineRenderer InitLineRenderer(LineRenderer line, Transform parent, LineRendererMaterialType materialType)
        {
            line.transform.SetParent(parent, false);
            line.useWorldSpace = true;
            line.positionCount = 0;

            switch (materialType)
            {
                case LineRendererMaterialType.Dotted:
                    line.AssignDottedLineRendererMaterial(EditLineColor);
                    break;
                default:
                    line.material = MaterialFactory.UnlitColor(BaseLineColor);
                    line.SetColor(BaseLineColor);
                    break;
            }

            return line;
        }

        /// <summary>A text label lying flat on the map, as a child of parent.</summary>
        public static TMP_Text NewLabel(GameObject parent, Vector3 localPosition, string text)
        {
            var label = new GameObject("Label").AddComponent<TextMeshPro>();
            label.transform.SetParent(parent.transform, false);
            label.transform.localPosition = localPosition;
            label.transform.localEulerAngles = new Vector3(90, 0, 0);
            label.font = ApplicationSettings.Theme.MapStyle.BoldLabelFont;
            label.color = ApplicationSettings.Theme.UiStyle.UiMainFontColor;
            label.alignment = TextAlignmentOptions.Center;
            label.text = text;
            return label;
        }

        #endregion
    }
}
