using System;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// Geographic bounds given by their edges in decimal degrees: top and bottom are latitudes,
    /// left and right longitudes.
    /// </summary>
    [Serializable]
    public struct GeoBounds
    {
        public double Top;
        public double Left;
        public double Bottom;
        public double Right;

        public GeoBounds(double top, double left, double bottom, double right)
        {
            Top = top;
            Left = left;
            Bottom = bottom;
            Right = right;
        }

        public LatLonCoordinate TopLeft => new LatLonCoordinate(Top, Left);
        public LatLonCoordinate BottomRight => new LatLonCoordinate(Bottom, Right);
        public LatLonCoordinate Center => new LatLonCoordinate((Top + Bottom) / 2d, (Left + Right) / 2d);

        /// <summary>
        /// The same area with its edges in order, so Top is north of Bottom and Left west of
        /// Right whichever corners the bounds were built from.
        /// </summary>
        public static GeoBounds Fixed(GeoBounds bounds)
        {
            return new GeoBounds(
                Math.Max(bounds.Top, bounds.Bottom),
                Math.Min(bounds.Left, bounds.Right),
                Math.Min(bounds.Top, bounds.Bottom),
                Math.Max(bounds.Left, bounds.Right));
        }

        public override string ToString() => $"(Top: {Top}, Left: {Left}, Bottom: {Bottom}, Right: {Right})";
    }
}
