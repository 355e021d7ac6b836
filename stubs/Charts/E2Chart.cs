// Stand-in for E2Chart: the chart component keeps its type, options and data set; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace E2C
{
    public class E2Chart : MonoBehaviour
    {
        public enum ChartType
        {
            BarChart
        }

        public ChartType chartType;
        public E2ChartOptions chartOptions = new E2ChartOptions();
        public E2ChartData chartData = new E2ChartData();
    }

    public class E2ChartOptions
    {
        public Tooltip tooltip = new Tooltip();

        public class Tooltip
        {
            public bool enable = true;
        }
    }

    /// <summary>A chart's data set: its categories and series.</summary>
    public class E2ChartData
    {
        public List<string> categoriesX = new List<string>();
        public List<Series> series = new List<Series>();

        public class Series
        {
        }
    }

    public class E2ChartCustomLabels
    {
        public class CustomLabelInfo
        {
        }
    }
}

namespace E2C.ChartBuilder
{
    internal static class E2ChartBuilderNamespace { }
}
