// Stand-in for the Mapbox Unity SDK: Mapbox.Utils double-precision vectors, bounds and rects.
// Geographic Vector2d values hold latitude in x and longitude in y.
using System;
using System.Globalization;

namespace Mapbox.Utils
{
    [Serializable]
    public struct Vector2d : IEquatable<Vector2d>
    {
        public double x;
        public double y;

        public Vector2d(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2d zero => new Vector2d(0d, 0d);

        public double magnitude => Math.Sqrt(x * x + y * y);

        public static double Distance(Vector2d a, Vector2d b) => (a - b).magnitude;

        public static Vector2d operator +(Vector2d a, Vector2d b) => new Vector2d(a.x + b.x, a.y + b.y);

        public static Vector2d operator -(Vector2d a, Vector2d b) => new Vector2d(a.x - b.x, a.y - b.y);

        public static Vector2d operator -(Vector2d a) => new Vector2d(-a.x, -a.y);

        public static Vector2d operator *(Vector2d a, double d) => new Vector2d(a.x * d, a.y * d);

        public static Vector2d operator *(double d, Vector2d a) => new Vector2d(a.x * d, a.y * d);

        public static Vector2d operator /(Vector2d a, double d) => new Vector2d(a.x / d, a.y / d);

        public static bool operator ==(Vector2d a, Vector2d b) => a.x == b.x && a.y == b.y;

        public static bool operator !=(Vector2d a, Vector2d b) => !(a == b);

        public bool Equals(Vector2d other) => this == other;

        public override bool Equals(object obj) => obj is Vector2d other && Equals(other);

        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2);

        public override string ToString()
            => string.Format(CultureInfo.InvariantCulture, "{0:F5}, {1:F5}", x, y);
    }

    /// <summary>Latitude/longitude bounds from a south-west and a north-east corner.</summary>
    [Serializable]
    public struct Vector2dBounds
    {
        public Vector2d SouthWest;
        public Vector2d NorthEast;

        public Vector2dBounds(Vector2d sw, Vector2d ne)
        {
            SouthWest = sw;
            NorthEast = ne;
        }

        public double South => SouthWest.x;
        public double West => SouthWest.y;
        public double North => NorthEast.x;
        public double East => NorthEast.y;

        public Vector2d Center => new Vector2d((South + North) / 2d, (West + East) / 2d);

        /// <summary>The corners as { SouthWest.x, SouthWest.y, NorthEast.x, NorthEast.y }.</summary>
        public double[] ToArray() => new[] { SouthWest.x, SouthWest.y, NorthEast.x, NorthEast.y };
    }

    /// <summary>A rectangle in doubles: position and size, Min and Max corners.</summary>
    [Serializable]
    public struct RectD
    {
        public Vector2d Min { get; }
        public Vector2d Size { get; }
        public Vector2d Max => Min + Size;
        public Vector2d Center => Min + Size / 2d;

        public RectD(Vector2d min, Vector2d size)
        {
            Min = min;
            Size = size;
        }
    }
}
