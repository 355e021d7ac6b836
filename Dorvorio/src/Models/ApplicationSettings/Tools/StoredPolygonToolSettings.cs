/*
 * Stores a collection of polygon tools under the "PolyToolSettings" key through the
 * StoredEnumerableReference base. ToJson turns each IPolygonTool into a PolygonToolJson that holds
 * its name, points, fill color and outline color in JSON-friendly types. ToNiceObject rebuilds a
 * plain PolygonToolData from those fields. PolygonToolData is a settable holder that satisfies
 * IPolygonTool and adds no behaviour of its own.
 */
using Dorvorio.IO.Serialization;
using Dorvorio.IO.utils;
using Dorvorio.IO.ValueStorage;
using Dorvorio.Pres.MonoBehaviours.Map.MapTools;
using Dorvorio.Pres.Utils.Collections;
using UnityEngine;

namespace Dorvorio.Models.ApplicationSettings.Tools
{
    public class StoredPolygonToolSettings : StoredEnumerableReference<IPolygonTool,StoredPolygonToolSettings.PolygonToolJson>
    {
        public StoredPolygonToolSettings(IValueStorage values) : base(values, "PolyToolSettings")
        {
        }

        protected override PolygonToolJson ToJson(IPolygonTool value)
        {
            return new PolygonToolJson(value);
        }

        public class PolygonToolJson : ISerializable<IPolygonTool>
        {
            public string Name;
            public Vector3Json[] Points;
            public ColorJson FillColor;
            public ColorJson OutlineColor;

            /// <summary>
            /// Leaves every field at its default; the public fields are then assigned one by one.
            /// </summary>
            public PolygonToolJson() { }
            
            /// <summary>
            /// The points and both colors are converted into their JSON forms here, so later
            /// changes to the tool's own values are not seen by this object.
            /// </summary>
            public PolygonToolJson(IPolygonTool source)
            {
                Name = source.ToolName;
                Points = Vector3Json.ToVector3JsonArray(source.ToolPoints);
                FillColor = new ColorJson(source.FillColor);
                OutlineColor = new ColorJson(source.OutlineColor);
            }

            public IPolygonTool ToNiceObject()
            {
                // The points and both colors are converted back from their JSON forms, so a
                // restored tool is always a PolygonToolData, whatever type was saved.
                return new PolygonToolData(Name, 
                    Vector3Json.ToVector3Array(Points),
                    FillColor.ToNiceObject(),
                    OutlineColor.ToNiceObject());
            }
            
            
        }
        
        public class PolygonToolData : IPolygonTool
        {
            public string ToolName { get; set; }
            public Vector3[] ToolPoints { get; set; }
            public Color FillColor { get; set; }
            public Color OutlineColor { get; set; }

            public PolygonToolData(string toolName, Vector3[] toolPoints, Color fillColor, Color outlineColor)
            {
                ToolName = toolName;
                ToolPoints = toolPoints;
                FillColor = fillColor;
                OutlineColor = outlineColor;
            }
            
            /// <summary>
            /// Copies the array reference, so this copy and the source share the same ToolPoints
            /// array.
            /// </summary>
            public PolygonToolData(IPolygonTool tool)
            {
                ToolName = tool.ToolName;
                ToolPoints = tool.ToolPoints;
                FillColor = tool.FillColor;
                OutlineColor = tool.OutlineColor;
            }

        }
        
    }
}
