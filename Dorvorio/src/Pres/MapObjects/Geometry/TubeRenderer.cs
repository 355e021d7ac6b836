/*
 * ForceUpdate builds the whole mesh in one pass. It creates and attaches the Mesh on first use,
 * clears it, writes edgeCount vertices per point, stitches consecutive rings with two triangles
 * per side, and then adds the caps asked for. AddCap appends a centre vertex and a fan that reuses
 * ring vertices already written, so it must run after the rings. The mesh stays empty when points
 * has fewer than two entries or edgeCount is below three.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dorvorio.Pres.MapObjects.Geometry
{
    /// <summary>
    /// Builds a tube mesh along points: a ring of edgeCount vertices around each point, turned
    /// across the path, joined ring to ring, with flat caps at the ends asked for.
    /// ForceUpdate rebuilds the mesh after the settings change.
    /// </summary>
    [RequireComponent(typeof(MeshFilter))]
    public class TubeRenderer : MonoBehaviour
    {
        public enum CapMode
        {
            Begin,
            End,
            Both
        }

        public Vector3[] points = new Vector3[0];
        public float radius = 0.25f;
        public int edgeCount = 12;
        public CapMode caps = CapMode.Both;

        private Mesh _mesh;

        public void ForceUpdate()
        {
            // Unity's bool check on a Mesh is also false for a destroyed mesh, so one is rebuilt
            // here too.
            if (!_mesh)
            {
                _mesh = new Mesh();
                var filter = GetComponent<MeshFilter>();
                // Adds a MeshFilter if GetComponent finds none, so the mesh is always attached to
                // one.
                if (!filter)
                    filter = gameObject.AddComponent<MeshFilter>();
                filter.mesh = _mesh;
            }

            // Clearing first means an early return below leaves an empty mesh rather than the
            // previous tube.
            _mesh.Clear();
            if (points == null || points.Length < 2 || edgeCount < 3)
                return;

            var vertices = new List<Vector3>();
            var normals = new List<Vector3>();
            var triangles = new List<int>();

            for (var i = 0; i < points.Length; i++)
            {
                // Inner points use the direction from the previous point to the next; the two ends
                // use their single neighbour. If those two points coincide, the tangent is zero.
                var tangent = (points[Mathf.Min(i + 1, points.Length - 1)] - points[Mathf.Max(i - 1, 0)]).normalized;
                var rotation = Quaternion.LookRotation(tangent);
                for (var e = 0; e < edgeCount; e++)
                {
                    // Rotates up about the local forward axis by 360/edgeCount degrees per step,
                    // then into the path's frame; with edgeCount 12 the vertices sit 30 degrees
                    // apart.
                    var direction = rotation * Quaternion.AngleAxis(360f * e / edgeCount, Vector3.forward) * Vector3.up;
                    vertices.Add(points[i] + direction * radius);
                    normals.Add(direction);
                }
            }

            for (var i = 0; i < points.Length - 1; i++)
            for (var e = 0; e < edgeCount; e++)
            {
                // Vertex e of ring i sits at i * edgeCount + e, and b wraps to 0 after the last
                // edge. Example with edgeCount 12, i 0, e 11: a 11, b 0, c 23, d 12.
                int a = i * edgeCount + e, b = i * edgeCount + (e + 1) % edgeCount;
                int c = a + edgeCount, d = b + edgeCount;
                triangles.AddRange(new[] { a, c, b, b, c, d });
            }

            if (caps == CapMode.Begin || caps == CapMode.Both)
                AddCap(0, -1, vertices, normals, triangles);
            if (caps == CapMode.End || caps == CapMode.Both)
                AddCap(points.Length - 1, 1, vertices, normals, triangles);

            // Vertices are set before triangles, since Unity checks triangle indices against the
            // current vertex count.
            _mesh.vertices = vertices.ToArray();
            _mesh.normals = normals.ToArray();
            _mesh.triangles = triangles.ToArray();
            _mesh.RecalculateBounds();
        }

        /// <summary>A fan from the end point over its ring, facing outward along the path.</summary>
        private void AddCap(int pointIndex, int side, List<Vector3> vertices, List<Vector3> normals, List<int> triangles)
        {
            // side is -1 at the start and 1 at the end, so pointIndex - side is the neighbouring
            // point and outward points away from the tube.
            var outward = (points[pointIndex] - points[pointIndex - side]).normalized;
            var center = vertices.Count;
            vertices.Add(points[pointIndex]);
            normals.Add(outward);

            var ring = pointIndex * edgeCount;
            for (var e = 0; e < edgeCount; e++)
            {
                int a = ring + e, b = ring + (e + 1) % edgeCount;
                // The fan's winding is reversed at the start cap, so both caps face outward.
                triangles.AddRange(side > 0 ? new[] { center, a, b } : new[] { center, b, a });
            }
        }
    }
}
