/*
 * Inspector-assigned prefab references for map geometry: the parts are the drawable building
 * blocks, including plain LineRenderer and SpriteRenderer templates, and the visualizers are one
 * per geometry kind (polygon, surface, line and point). It holds no logic, so an unassigned
 * reference stays null.
 */
using Dorvorio.Pres.MapObjects.Geometry;
using Dorvorio.Pres.MapObjects.GeoJson.Visualizers;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Container
{
    /// <summary>
    /// Prefabs the VisualizerFactory pools: the drawable parts and the visualizer of each geometry
    /// type.
    /// </summary>
    public class VisualizerPrefabContainer : MonoBehaviour
    {
        [Header("Parts")]
        public MeshObject MeshObject;
        public LineObject LineObject;
        public TubeObject TubeObject;
        public LineRenderer LineRenderer;
        public SpriteRenderer SpriteRenderer;

        [Header("Visualizers")]
        public PolygonVisualizer PolygonMapObjectVisualizer;
        public SurfaceVisualizer SurfaceMapObjectVisualizer;
        public LineVisualizer LineMapObjectVisualizer;
        public PointVisualizer PointMapObjectVisualizer;
    }
}
