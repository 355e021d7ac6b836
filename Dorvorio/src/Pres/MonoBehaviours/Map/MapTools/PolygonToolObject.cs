/*
 * Polygon drawing tool built on LineToolObjectBase. Init sets up a looped outline and a separate
 * fill mesh, and can load the vertices of an existing polygon map object. The fill mesh is
 * regenerated whenever a point moves or points are added or removed. A subtractive edit opens the
 * loop until the edit ends. GetGeometry produces a closed GeoJSON ring, which
 * SaveGeometryToMapObject writes back to the bound map object. PolygonToolState keeps the fill
 * material for undo and, on restore, hands back a snapshot of the state it replaced so the step
 * can be redone.
 */
using Dorvorio.Core.Managers;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MapObjects.Geometry;
using Dorvorio.Pres.MapObjects.GeoJson.Models;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Undoables;
using Mapbox.Utils;
using Sentry.Protocol;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.Map.MapTools
{
    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer), typeof(LineRenderer))]
    public class PolygonToolObject : LineToolObjectBase, IPolygonTool
    {
        MeshObject _meshObject;
        internal MeshRenderer MeshRenderer => _meshObject?.GetComponent<MeshRenderer>();
        public Shared.Models.Internal.DataManagement.DataType DataType;

        public override ToolType ToolType => ToolType.Polygon;

        /// <summary>
        /// A polygon needs at least three vertices.
        /// </summary>
        protected override int MinPointsCount => 3;

        public string LayerName => Layer.Name;
        public string ToolName => Name.Value;

        public Vector3[] ToolPoints => GetPointsVector3(false).ToArray();

        public Color FillColor => MeshRenderer.material.color;
        public Color OutlineColor => LineColor;

        public AbstractPolygonMapObject PolygonMapObject { get; private set; }

        public PolygonToolObject Init(AbstractPolygonMapObject polygonMapObject = null)
        {
            InitBase();
            PolygonMapObject = polygonMapObject;

            HideNewPoints = false;


            // Without a map object, the tool starts with the default name.
            Name.Value = polygonMapObject?.Name ?? "New surface";

            Label?.gameObject.SetActive(false);
            LineCount = 1;
            _meshObject = VisualizerFactory.GetMeshObject(transform);
            MeshRenderer.material = MaterialFactory.UnlitColor(AppManagers.ToolsManager.EditLineColor);
            LineMaterial = MaterialFactory.UnlitColor(AppManagers.ToolsManager.BaseLineColor);

            LoopLine = true;
            
            // Both point moves and collection changes rebuild the fill, so the mesh follows every
            // edit.
            OnPointUpdate += UpdateMesh;
            OnPointsCollectionChanged += UpdateMesh;

            if (polygonMapObject != null)
            {
                // Later renames in the tool are pushed into the bound map object's name.
                Name.OnChanged += polygonMapObject.Name.Set;
                var points = polygonMapObject.Polygons[0].Vertices as Vector2d[];

                // A stored ring that repeats its first vertex at the end has the duplicate dropped
                // before editing. E.g. A,B,C,A becomes A,B,C, since the outline is closed by
                // LoopLine instead. Every vertex passes through Reverse() first.
                IEnumerable<Vector2d> points2 = ToolType == ToolType.Polygon && points.FirstOrDefault().Equals(points.LastOrDefault()) ?
                    points.Select(p => p.Reverse()).Take(points.Length - 1) :
                    points.Select(p => p.Reverse());

                SetPoints(points2.ToList());
                // After loading, the ortho graphics are marked dirty and the fill is built once
                // from the loaded points.
                DirtyOrthoGraphics();
                UpdateMesh();
            }

            OnEditStart = StartEdit;
            OnEditEnd = EndEdit;

            return this;
        }

        void StartEdit()
        {
            // A subtractive edit shows an open line; EndEdit always closes it again.
            if (CurrentEditType == EditType.Subtractive) LoopLine = false;
        }

        void EndEdit()
        {
            LoopLine = true;
        }

        public IRevertableState GetPolygonState()
        {
            return new PolygonToolState(this);
        }

        void UpdateMesh()
        {
            // The fill is rebuilt from the current 2D points on every call.
            _meshObject.MeshData = PolygonGeneration.GenerateMeshData(GetPointsVector2());
        }

        public override GeoJSON.Net.Geometry.IGeometryObject GetGeometry()
        {
            List<GeoJSON.Net.Geometry.IPosition> Positions = new List<GeoJSON.Net.Geometry.IPosition>();

            foreach (Vector2d point in Points.Select(p => p.GeoPosition))
            {
                // The point's x goes in as the Position's first (latitude) argument and y as
                // longitude.
                GeoJSON.Net.Geometry.IPosition position = new GeoJSON.Net.Geometry.Position(point.x, point.y);
                Positions.Add(position);
            }

            // GeoJSON linear rings must end at their start, so the first position is appended when
            // missing. E.g. A,B,C becomes A,B,C,A.
            if (!Positions.First().Equals(Positions.Last()))
            {
                GeoJSON.Net.Geometry.IPosition position = Positions.First();
                Positions.Add(position);
            }

            GeoJSON.Net.Geometry.IGeometryObject polygon = new GeoJSON.Net.Geometry.Polygon(new[] { new GeoJSON.Net.Geometry.LineString(Positions) });
            return polygon;
        }

        public override Dictionary<string, object> GetCustomProperties()
        {
            // Polygons add no custom properties; callers receive null, not an empty dictionary.
            return null;
        }

        public void SaveGeometryToMapObject()
        {
            // This requires Init to have been given a polygon map object, because PolygonMapObject
            // stays null otherwise.
            PolygonMapObject.UpdateGeometry(GetGeometry());
        }
    }

    class PolygonToolState : IRevertableState
    {
        readonly PolygonToolObject _polygonToolObject;
        readonly Material _fillMaterial;

        public IRevertableObject RevertableObject => _polygonToolObject;

        public PolygonToolState(PolygonToolObject polygonToolObject)
        {
            _polygonToolObject = polygonToolObject;
            // Keeps the fill material that is on the renderer when the snapshot is taken, so a
            // later restore can reassign it.
            _fillMaterial = polygonToolObject.MeshRenderer.material;
        }

        public IRevertableState SetState()
        {
            // The current state is captured before the material is restored and is returned as the
            // redo step.
            var currentState = _polygonToolObject.GetPolygonState();
            _polygonToolObject.MeshRenderer.material = _fillMaterial;
            return currentState;
        }

        public bool CancelState()
        {
            // Unity's object truth test makes this true once the tool has been destroyed, so the
            // stored state is dropped.
            return !_polygonToolObject;
        }
    }

}
