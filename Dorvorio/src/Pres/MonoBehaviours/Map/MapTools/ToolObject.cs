using System;
using System.Collections.Generic;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Layers;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Map.MapTools
{
    /// <summary>
    /// An object drawn on the map with a map tool. It can be written out as a GeoJSON feature
    /// holding its geometry, name, tool type and the tool's own properties.
    /// </summary>
    public abstract class ToolObject : MonoBehaviour
    {
        public readonly Watchable<string> Name = new Watchable<string>();

        /// <summary>The layer the object is listed in.</summary>
        public MainLayer Layer { get; set; }

        public abstract ToolType ToolType { get; }

        public abstract IGeometryObject GetGeometry();

        public abstract Dictionary<string, object> GetCustomProperties();

        public Feature GetDrawingData(Guid contentId)
        {
            var properties = new Dictionary<string, object>
            {
                { "ContentId", contentId.ToString() },
                { "Name", Name.Value },
                { "ToolType", ToolType.ToString() }
            };

            var custom = GetCustomProperties();
            if (custom != null)
            {
                foreach (var property in custom)
                    properties[property.Key] = property.Value;
            }

            return new Feature(GetGeometry(), properties);
        }
    }
}
