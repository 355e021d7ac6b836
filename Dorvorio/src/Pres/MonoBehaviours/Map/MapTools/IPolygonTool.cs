/*
 * Named polygon tool exposing its point array and its fill and outline colors.
 */
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Map.MapTools
{
    public interface IPolygonTool
    {
        string ToolName { get; }
        Vector3[] ToolPoints { get; }
        Color FillColor { get; }
        Color OutlineColor { get; }
    }
}
