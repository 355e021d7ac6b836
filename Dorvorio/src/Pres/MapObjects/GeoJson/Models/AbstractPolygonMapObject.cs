/*
 * Base map object for polygon features that serves the same polygons both as filled meshes and as
 * outline lines. The polygons are parsed from the feature geometry on construction and again on
 * each geometry update. Mesh and line data are built lazily on first access and rebuilt on update
 * only if they were already built. Hit testing checks the bounding box first, then the mesh.
 */
using Dorvorio.Pres.MapObjects.Geometry;
using Dorvorio.Pres.Utils;
using GeoJSON.Net.Feature;
using UnityEngine;
using Polygon = GeoJSON.Net.Geometry.Polygon;

namespace Dorvorio.Pres.MapObjects.GeoJson.Models
{
    public abstract class AbstractPolygonMapObject : MapObject, IPolygonModel, ILineModel
    {
        private MeshData[] _geoMeshData;
        private Line[] _lines;
        public LatLonPolygon[] Polygons { get; private set; }
        public float LineWidth { get; } = 3;
        public bool LoopLine { get; } = true;
        
        protected AbstractPolygonMapObject(Feature f, Layers.SubLayer layer) : base(f, layer)
        {
            Polygons = LatLonPolygon.FromGeometry(f.Geometry);
            OnGeometryUpdated += GenerateGeometryData;
        }
    
        private void GenerateGeometryData()
        {
            Polygons = LatLonPolygon.FromGeometry(Feature.Geometry);
            // A null cache has never been requested, so it stays null and is built on its next
            // access.
            if (_geoMeshData != null)
            {
                _geoMeshData = MeshData.Create(Polygons);
            }
        
            if (_lines != null)
            {
                _lines = Line.Create(Polygons);
            }
        }

    
        public MeshData[] GeoMeshData => _geoMeshData ?? (_geoMeshData = MeshData.Create(Polygons));

        public Line[] LineData => _lines ?? (_lines = Line.Create(Polygons));

        public override bool IntersectsGeo(Vector2 worldPosition, float pointSize)
        {
            // pointSize is not used here.
            return BoundingBox.ContainsWorld(worldPosition) && MeshData.Intersects(GeoMeshData, worldPosition);
        }

        public void SetToEditMode(bool edit)
        {
            // The object is inactive while edit mode is on.
            IsActiveByEditMode.Value = !edit;
        }
    }
}
