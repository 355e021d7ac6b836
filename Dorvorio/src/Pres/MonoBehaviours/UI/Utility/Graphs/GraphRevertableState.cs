/*
 * Takes a snapshot, at construction, of a graph's X and Y axis ranges, tick counts, label skip
 * intervals and auto-shrink/grow flags, and writes them back when SetState is called. CancelState
 * reports whether the graph reference still holds.
 */
using Dorvorio.Undoables;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Graphs
{
    /// <summary>
    /// Undo/redo state restoring the axis settings of a graph when applying undo/redo actions.
    /// </summary>
    internal class GraphRevertableState : IRevertableState
    {
        public IRevertableObject RevertableObject => null;

        readonly WMG_Axis_Graph _graph;
        
        readonly float _minValueX;
        readonly float _maxValueX;
        readonly int _ticksX;
        readonly int _skipIntervalsX;
        readonly bool _autoShrinkMinX;
        readonly bool _autoGrowMinX;
        readonly bool _autoShrinkMaxX;
        readonly bool _autoGrowMaxX;
        
        readonly float _minValueY;
        readonly float _maxValueY;
        readonly int _ticksY;
        readonly int _skipIntervalsY;
        readonly bool _autoShrinkMinY;
        readonly bool _autoGrowMinY;
        readonly bool _autoShrinkMaxY;
        readonly bool _autoGrowMaxY;
        

        // ReSharper disable once ConvertToPrimaryConstructor
        internal GraphRevertableState(WMG_Axis_Graph graph)
        {
            // The graph is kept by reference, while every axis value is copied now, so later edits
            // to the graph don't change this snapshot.
            _graph = graph;
            
            _minValueX = graph.xAxis.AxisMinValue;
            _maxValueX = graph.xAxis.AxisMaxValue;
            _ticksX    = graph.xAxis.AxisNumTicks;
            _skipIntervalsX = graph.xAxis.AxisLabelSkipInterval;
            _autoShrinkMinX = graph.xAxis.MinAutoShrink;
            _autoGrowMinX  = graph.xAxis.MinAutoGrow;
            _autoShrinkMaxX = graph.xAxis.MaxAutoShrink;
            _autoGrowMaxX   = graph.xAxis.MaxAutoGrow;

            _minValueY = graph.yAxis.AxisMinValue;
            _maxValueY = graph.yAxis.AxisMaxValue;
            _ticksY    = graph.yAxis.AxisNumTicks;
            _skipIntervalsY = graph.yAxis.AxisLabelSkipInterval;
            _autoShrinkMinY = graph.yAxis.MinAutoShrink;
            _autoGrowMinY  = graph.yAxis.MinAutoGrow;
            _autoShrinkMaxY = graph.yAxis.MaxAutoShrink;
            _autoGrowMaxY   = graph.yAxis.MaxAutoGrow;
        }

        /// <summary>
        /// Restores each axis's auto-shrink/grow flags first, then its min/max values, tick count
        /// and skip interval, and calls Refresh once so the graph redraws with the whole restored
        /// set. It returns null rather than a state for the reverse step.
        /// </summary>
        public IRevertableState SetState()
        {
            _graph.xAxis.MinAutoShrink = _autoShrinkMinX;
            _graph.xAxis.MinAutoGrow   = _autoGrowMinX;
            _graph.xAxis.MaxAutoShrink = _autoShrinkMaxX;
            _graph.xAxis.MaxAutoGrow   = _autoGrowMaxX;

            _graph.xAxis.AxisMinValue = _minValueX;
            _graph.xAxis.AxisMaxValue = _maxValueX;
            _graph.xAxis.AxisNumTicks = _ticksX;
            _graph.xAxis.AxisLabelSkipInterval = _skipIntervalsX;

            _graph.yAxis.MinAutoShrink = _autoShrinkMinY;
            _graph.yAxis.MinAutoGrow   = _autoGrowMinY;
            _graph.yAxis.MaxAutoShrink = _autoShrinkMaxY;
            _graph.yAxis.MaxAutoGrow   = _autoGrowMaxY;

            _graph.yAxis.AxisMinValue = _minValueY;
            _graph.yAxis.AxisMaxValue = _maxValueY;
            _graph.yAxis.AxisNumTicks = _ticksY;
            _graph.yAxis.AxisLabelSkipInterval = _skipIntervalsY;

            _graph.Refresh();

            return null;
        }
        /// <summary>
        /// True when _graph evaluates false, which for a Unity object covers a destroyed graph as
        /// well as a null reference.
        /// </summary>
        public bool CancelState() => !_graph;
    }
}
