using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Splits a simple polygon (convex or concave, no holes) into triangles by ear clipping. The
/// result holds three indices into the given points per triangle.
/// </summary>
public class Triangulator
{
    private readonly Vector2[] _points;

    public Triangulator(Vector2[] points)
    {
        _points = points;
    }

    public int[] Triangulate()
    {
        var indices = new List<int>();
        var n = _points.Length;
        if (n < 3)
            return indices.ToArray();

        // Work on the outline counter-clockwise, so an ear is a convex corner.
        var remaining = new List<int>(n);
        var counterClockwise = Area() > 0;
        for (var i = 0; i < n; i++)
            remaining.Add(counterClockwise ? i : n - 1 - i);

        var guard = 2 * n;
        var v = 0;
        while (remaining.Count > 2 && guard-- > 0)
        {
            var count = remaining.Count;
            var a = remaining[(v + count - 1) % count];
            var b = remaining[v % count];
            var c = remaining[(v + 1) % count];

            if (IsEar(a, b, c, remaining))
            {
                indices.Add(a);
                indices.Add(b);
                indices.Add(c);
                remaining.RemoveAt(v % count);
                guard = 2 * remaining.Count;
            }
            else
            {
                v = (v + 1) % count;
            }
        }

        return indices.ToArray();
    }

    /// <summary>Signed area; positive when the points run counter-clockwise.</summary>
    private float Area()
    {
        var area = 0f;
        for (int p = _points.Length - 1, q = 0; q < _points.Length; p = q++)
            area += _points[p].x * _points[q].y - _points[q].x * _points[p].y;
        return area * 0.5f;
    }

    private bool IsEar(int a, int b, int c, List<int> remaining)
    {
        var pa = _points[a];
        var pb = _points[b];
        var pc = _points[c];
        if (Cross(pa, pb, pc) <= Mathf.Epsilon)
            return false;

        foreach (var i in remaining)
        {
            if (i == a || i == b || i == c)
                continue;
            if (InTriangle(_points[i], pa, pb, pc))
                return false;
        }

        return true;
    }

    private static float Cross(Vector2 a, Vector2 b, Vector2 c) =>
        (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);

    private static bool InTriangle(Vector2 p, Vector2 a, Vector2 b, Vector2 c) =>
        Cross(a, b, p) >= 0 && Cross(b, c, p) >= 0 && Cross(c, a, p) >= 0;
}
