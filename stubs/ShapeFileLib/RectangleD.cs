// Stand-in for EGIS ShapeFileLib: a rectangle in double precision (a shapefile's extent).
using System.Globalization;

namespace EGIS.ShapeFileLib
{
    public struct RectangleD
    {
        public RectangleD(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; }
        public double Y { get; }
        public double Width { get; }
        public double Height { get; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{{X={0},Y={1},Width={2},Height={3}}}", X, Y, Width, Height);
        }
    }
}
