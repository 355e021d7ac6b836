/*
 * Builds a flat polygon mesh on the XZ plane from a 2D outline and can add a looping line outline.
 * Init thins out the points and triangulates them. It then lifts the points to 3D, derives UVs and
 * in-plane vertex normals, and gives the same mesh to both the collider and the filter. The
 * overloads chain together: InitWithOutline calls Init with a material, which calls the base Init.
 * InitWithOutline then adds a LineRenderer and sets its material. The outline must exist before
 * SetLineMaterial is called, because the material accessors look up a LineRenderer.
 */
using System.Linq;
using Dorvorio.Pres.MapObjects.Geometry;
using Dorvorio.Pres.MonoBehaviours.Map.Content.Modifiers;
using Dorvorio.Pres.Utils;
using Mapbox.Unity.Utilities;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Map.Content
{
    [RequireComponent(typeof(MeshRenderer))]
    [RequireComponent(typeof(Mesh))]
    [RequireComponent(typeof(MeshCollider))]
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(Material))]
    public class PolygonObject : MonoBehaviour, IVisualizerObject
    {
        public Vector3 CenterPoint { get; private set; }

        public Material MainMaterial
        {
            get => GetComponent<MeshRenderer>().material;
            private set => GetComponent<MeshRenderer>().material = value;
        }

        public Material OutlineMaterial
        {
            get => GetComponent<LineRenderer>().material;
            private set => GetComponent<LineRenderer>().material = value;
        }

        #region Init

        public void Init(Vector2[] points)
        {
            // The centre is computed from the full, unreduced point list.
            CenterPoint = GeoConversions.GetMidpointPosition(points);
            points = PolygonGeneration.TryReducePointCount(points);
            var triangulator = new Triangulator(points);
            // The indices refer to positions in the reduced array, so the vertices must be built
            // from that same array.
            int[] indices = triangulator.Triangulate();
            var converted3DPoints = ToPoints3D(points);
            // UVs are the world x and z, so textures tile in world units; for example, vertex (3,
            // 0, 5) gets UV (3, 5).
            var uvs = UvsFor(converted3DPoints);

            var mesh = new Mesh
            {
                vertices = converted3DPoints,
                triangles = indices,
                uv = uvs,
                normals = NormalsFor(converted3DPoints)
            };

            mesh.RecalculateBounds();
            
            this.GetComponent<MeshCollider>().sharedMesh = mesh;
            this.GetComponent<MeshFilter>().mesh = mesh;
        }

        private static Vector3[] ToPoints3D(Vector2[] points)
        {
            return points
                .Select(point => point.ToVector3xz())
                .ToArray();
        }

        private static Vector2[] UvsFor(Vector3[] vertices)
        {
            return vertices
                .Select(ToUv)
                .ToArray();
        }

        private static Vector2 ToUv(Vector3 vertex)
        {
            return new Vector2(vertex.x, vertex.z);
        }

        private static Vector3[] NormalsFor(Vector3[] vertices)
        {
            // The normals lie in the ground plane and point sideways from each corner, not upward.
            var totalArea = 0f;
            var normals = new Vector3[vertices.Length];

            // Calculate side normal point for each vertex
            for (var i = 0; i < vertices.Length; i++)
            {
                // The neighbour indices wrap around; with 4 vertices, vertex 0 uses 3 as previous
                // and 1 as next.
                var p1Index = (i + vertices.Length - 1) % vertices.Length;
                var p2Index = (i + 1) % vertices.Length;

                var p1 = vertices[p1Index];
                var p2 = vertices[p2Index];
                var p3 = vertices[i];

                var a = (p1 - p3).normalized;
                var b = (p2 - p3).normalized;

                // When the two edges run in exactly opposite directions, a + b is zero, so the
                // code uses a perpendicular to the edge instead.
                var normal = a == -b
                    ? Vector3.Cross(b, Vector3.up)
                    : Vector3.Normalize(a + b);

                var geometricNormal = Vector3.Cross((p2 - p1).normalized, Vector3.up);

                // The bisector is flipped to the same side as the perpendicular of the p1 to p2
                // chord, so inward-pointing reflex corners agree with the rest.
                normal *= Mathf.Sign(Vector3.Dot(normal, geometricNormal));

                normals[i] = normal;
                // The signed area term accumulates the winding. The square (0,0), (1,0), (1,1),
                // (0,1) in x and z sums to -2, so its normals get inverted.
                totalArea += (p2.x - p3.x) * (p2.z + p3.z);
            }

            // If clockwise -> make normals point opposite
            if (totalArea < 0f)
            {
                Invert(normals);
            }

            return normals;
        }

        public void Init(Vector2[] points, Material polyMaterial)
        {
            Init(points);
            SetPolygonMaterial(polyMaterial);
        }

        public void InitWithOutline(Vector2[] points, Material polyMaterial, Material lineMaterial)
        {
            Init(points, polyMaterial);
            AddOutline(points);
            SetLineMaterial(lineMaterial);
        }

        #endregion

        private static void Invert(Vector3[] normals)
        {
            for (int i = 0; i < normals.Length; i++)
                normals[i] = -normals[i];
        }

        private void SetPolygonMaterial(Material inputMaterial)
        {
            MainMaterial = inputMaterial;
            GetComponent<MeshRenderer>().material = MainMaterial;

            // auto add script for outline materials to handle scaling of outline width
            if (MainMaterial.HasProperty("_OutlineWidth"))
                transform.gameObject.AddComponent<OutlineMaterialScaler>();
        }

        public void SetLineMaterial(Material inputMaterial)
        {
            // This throws if AddOutline has not already added a LineRenderer, because the setter
            // uses GetComponent.
            OutlineMaterial = inputMaterial;
            var color = OutlineMaterial.color;
            // The line's vertex colours are set to the material's colour so that the tint matches
            // it.
            GetComponent<LineRenderer>().startColor = color;
            GetComponent<LineRenderer>().endColor = color;
            GetComponent<LineRenderer>().material = OutlineMaterial;
        }
        
        /// <summary>
        /// Each call adds a new LineRenderer, while the material accessors act on whichever one
        /// GetComponent returns first.
        /// </summary>
        public void AddOutline(Vector2[] points)
        {
            points = PolygonGeneration.TryReducePointCount(points);

            var convertedPoints = new Vector3[points.Length];
            for (var i = 0; i < convertedPoints.Length; i++)
                convertedPoints[i] = new Vector3(points[i].x, 0.2f, points[i].y);

            var lineRenderer = gameObject.AddComponent<LineRenderer>();
            lineRenderer.positionCount = convertedPoints.Length;
            lineRenderer.SetPositions(convertedPoints);
            // Set the width of the Line Renderer
            lineRenderer.startColor = Color.white;
            lineRenderer.endColor = Color.white;
            lineRenderer.startWidth = 0.1f;
            lineRenderer.endWidth = 0.1f;
            lineRenderer.numCapVertices = 0;
            lineRenderer.numCornerVertices = 0;
            // Local space keeps the outline attached to the object's transform, and loop closes
            // the last point back to the first.
            lineRenderer.useWorldSpace = false;
            lineRenderer.loop = true;
            lineRenderer.textureMode = LineTextureMode.Stretch;
        }

        public void SetSelected(bool selected)
        {
        }
    }
}
