// Stand-in for Graph Maker (WMG): an axis graph that keeps its axes' ranges, ticks and auto-range
// flags; nothing is drawn.
using UnityEngine;

public class WMG_Axis
{
    public float AxisMinValue;
    public float AxisMaxValue = 100f;
    public int AxisNumTicks = 5;
    public int AxisLabelSkipInterval;
    public bool MinAutoGrow;
    public bool MinAutoShrink;
    public bool MaxAutoGrow;
    public bool MaxAutoShrink;
}

public class WMG_Axis_Graph : MonoBehaviour
{
    public WMG_Axis xAxis = new WMG_Axis();
    public WMG_Axis yAxis = new WMG_Axis();

    /// <summary>Redraws the graph with its current settings (nothing to draw in the stand-in).</summary>
    public void Refresh()
    {
    }
}

/// <summary>A pie graph: keeps its rotation offset in degrees; nothing is drawn.</summary>
public class WMG_Pie_Graph : MonoBehaviour
{
    public float pieModeDegreeOffset;
}
