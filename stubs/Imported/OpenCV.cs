// Stand-in for OpenCV for Unity (OpenCVForUnity.CoreModule): the 2D point the project builds.
namespace OpenCVForUnity.CoreModule
{
    public class Point
    {
        public double x;
        public double y;

        public Point(double x, double y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
