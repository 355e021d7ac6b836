// Stand-in for CoordinateSharp: one part (latitude or longitude) of a Coordinate.
namespace CoordinateSharp
{
    public class CoordinatePart
    {
        public CoordinatePart(double decimalDegree)
        {
            DecimalDegree = decimalDegree;
        }

        public double DecimalDegree { get; }
    }
}
