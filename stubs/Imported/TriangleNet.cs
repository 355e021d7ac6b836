// Stand-in for Triangle.NET (TriangleNet, TriangleNet.Data): a Delaunay triangulation of 2D points
// (Bowyer-Watson), giving the triangles with their vertices.
using System;
using System.Collections.Generic;
using TriangleNet.Data;
using UnityEngine;

namespace TriangleNet
{
    public class Mesh
    {
        /// <summary>The triangles of the last triangulation, by id.</summary>
        public readonly Dictionary<int, Triangle> triangles = new Dictionary<int, Triangle>();

        /// <summary>Delaunay-triangulates the points (repeated points count once).</summary>
        public void Triangulate(IEnumerable<Vector2> points)
        {
            triangles.Clear();
            var vertices = new List<Vertex>();
            var seen = new HashSet<Vector2>();
            foreach (var p in points)
            {
                if (seen.Add(p)) vertices.Add(new Vertex(p));
            }
            if (vertices.Count < 3) return;

            // A triangle around all points; triangles touching its corners are dropped at the end.
            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            foreach (var v in vertices)
            {
                minX = Math.Min(minX, v.X); minY = Math.Min(minY, v.Y);
                maxX = Math.Max(maxX, v.X); maxY = Math.Max(maxY, v.Y);
            }
            var size = Math.Max(maxX - minX, maxY - minY) * 20d + 1d;
            var midX = (minX + maxX) / 2d;
            var midY = (minY + maxY) / 2d;
            var super = new[]
            {
                new Vertex(midX - size, midY - size), new Vertex(midX + size, midY - size), new Vertex(midX, midY + size)
            };
            var current = new List<Triangle> { new Triangle(super[0], super[1], super[2]) };

            // Points are inserted one at a time into a large enclosing triangle (Bowyer-Watson)
            // using plain double arithmetic. Triangle.NET builds its mesh with its own algorithms
            // and robust predicates, so the triangle ids and their order here need not match it.
            foreach (var v in vertices)
            {
                var bad = current.FindAll(t => t.CircumcircleContains(v));
                var edges = new List<(Vertex, Vertex)>();
                foreach (var t in bad)
                {
                    foreach (var edge in t.Edges())
                    {
                        var shared = bad.Exists(o => o != t && o.HasEdge(edge.Item1, edge.Item2));
                        if (!shared) edges.Add(edge);
                    }
                }
                current.RemoveAll(bad.Contains);
                foreach (var (a, b) in edges) current.Add(new Triangle(a, b, v));
            }

            var id = 0;
            foreach (var t in current)
            {
                if (!Array.Exists(super, t.HasVertex)) triangles[id++] = t;
            }
        }
    }
}

namespace TriangleNet.Data
{
    public class Vertex
    {
        private readonly Vector2 _point;

        public double X => _point.x;
        public double Y => _point.y;

        public Vertex(Vector2 point)
        {
            _point = point;
        }

        /// <summary>
        /// Coordinates are narrowed to float here, whereas Triangle.NET vertices keep their x and y
        /// as doubles.
        /// </summary>
        public Vertex(double x, double y) : this(new Vector2((float)x, (float)y))
        {
        }

        /// <summary>The point exactly as it was given.</summary>
        public Vector2 ToVector2() => _point;
    }

    public class Triangle
    {
        private readonly Vertex[] _vertices;

        public Triangle(Vertex a, Vertex b, Vertex c)
        {
            _vertices = new[] { a, b, c };
        }

        public IEnumerable<Vertex> Vertices() => _vertices;

        /// <summary>True when all three edges are shorter than the length.</summary>
        public bool HasEdgesShorterThan(float length)
        {
            foreach (var (a, b) in Edges())
            {
                var dx = a.X - b.X;
                var dy = a.Y - b.Y;
                if (Math.Sqrt(dx * dx + dy * dy) >= length) return false;
            }
            return true;
        }

        internal IEnumerable<(Vertex, Vertex)> Edges()
        {
            yield return (_vertices[0], _vertices[1]);
            yield return (_vertices[1], _vertices[2]);
            yield return (_vertices[2], _vertices[0]);
        }

        internal bool HasVertex(Vertex v) => Array.IndexOf(_vertices, v) >= 0;

        internal bool HasEdge(Vertex a, Vertex b) => HasVertex(a) && HasVertex(b);

        internal bool CircumcircleContains(Vertex p)
        {
            double ax = _vertices[0].X - p.X, ay = _vertices[0].Y - p.Y;
            double bx = _vertices[1].X - p.X, by = _vertices[1].Y - p.Y;
            double cx = _vertices[2].X - p.X, cy = _vertices[2].Y - p.Y;
            var det = (ax * ax + ay * ay) * (bx * cy - cx * by)
                      - (bx * bx + by * by) * (ax * cy - cx * ay)
                      + (cx * cx + cy * cy) * (ax * by - bx * ay);
            var orientation = (_vertices[1].X - _vertices[0].X) * (_vertices[2].Y - _vertices[0].Y)
                              - (_vertices[1].Y - _vertices[0].Y) * (_vertices[2].X - _vertices[0].X);
            return orientation > 0 ? det > 0 : det < 0;
        }
    }
}
