/*
 * Data model of an axis graph: an axis type, a set of named, coloured series, and optional
 * settings for each axis. Series hold their points as Point objects with an IsValid flag, so a
 * point can stay in the array and still be left out. HasData is true only when at least one point
 * in some series is valid. Both the model and its series can copy themselves with new data,
 * keeping names, colours, plot settings and axes.
 */
using System.Linq;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Graphs;
using Dorvorio.Shared.Models.Internal.InfoPanels;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Graphs
{
    /// <summary>
    /// A graph on an x/y axis (years or categories on x): named, coloured series of points, with
    /// axis labels and units. It has data when any series has a valid point.
    /// </summary>
    public class AxisGraphModel : IGraphModel
    {
        public class Point
        {
            public Vector2 Position;
            /// <summary>
            /// Points start valid; HasData ignores points marked invalid.
            /// </summary>
            public bool IsValid = true;

            public Point(Vector2 position)
            {
                Position = position;
            }
        }

        public class SeriesModel
        {
            public string Name { get; }
            public Color Color { get; }
            public Point[] Points { get; }
            public GraphPlotType PlotType { get; set; }
            public PlotDirection? OverridePlotDirection { get; set; }

            public SeriesModel(string name, Color color, Point[] points)
            {
                Name = name;
                Color = color;
                // A null array becomes empty, so HasData and other readers can enumerate Points
                // without a null check.
                Points = points ?? new Point[0];
            }

            /// <summary>
            /// Wraps each vector in a valid Point. A null array passes through as null and becomes
            /// empty in the other constructor.
            /// </summary>
            public SeriesModel(string name, Color color, Vector2[] points)
                : this(name, color, points?.Select(p => new Point(p)).ToArray())
            {
            }

            /// <summary>
            /// Keeps the name, colour, plot type and direction override; the given points array is
            /// stored as is.
            /// </summary>
            public SeriesModel MakeCopyWithNewPoints(Point[] points) =>
                new SeriesModel(Name, Color, points) { PlotType = PlotType, OverridePlotDirection = OverridePlotDirection };
        }

        public class GraphSettings
        {
            public class Axis
            {
                public string Label { get; }
                public Vector2 LabelOffset { get; }
                public string Unit { get; }

                public Axis(string label, Vector2 labelOffset, string unit)
                {
                    Label = label;
                    LabelOffset = labelOffset;
                    Unit = unit;
                }
            }

            public Axis AxisX { get; set; }
            public Axis AxisY { get; set; }
        }

        public GraphType GraphType => GraphType.Axis;
        public string Name { get; set; }
        public SerializableAxisGraphModel.AxisType AxisType { get; }
        public SeriesModel[] Graphs { get; }
        public GraphSettings Settings { get; } = new GraphSettings();
        /// <summary>
        /// False when there are no series, when no series has any points, or when every point is
        /// invalid.
        /// </summary>
        public bool HasData => Graphs.Any(g => g.Points.Any(p => p.IsValid));

        public AxisGraphModel(SerializableAxisGraphModel.AxisType axisType, SeriesModel[] graphs)
        {
            AxisType = axisType;
            // A null array becomes empty, so HasData never meets a null Graphs.
            Graphs = graphs ?? new SeriesModel[0];
        }

        /// <summary>
        /// The same name, axis type and axis settings with other series.
        /// </summary>
        public AxisGraphModel MakeCopyWithNewSeries(SeriesModel[] graphs)
        {
            // Axis objects are shared by reference with the original graph, and since Axis has
            // only getters, neither graph can change them.
            var copy = new AxisGraphModel(AxisType, graphs) { Name = Name };
            copy.Settings.AxisX = Settings.AxisX;
            copy.Settings.AxisY = Settings.AxisY;
            return copy;
        }
    }
}
