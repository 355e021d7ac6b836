// Stand-in for E2Chart: the chart data set's series type, which the project's graph data names.
namespace E2C
{
    public class E2ChartData
    {
        public class Series
        {
        }
    }
}
