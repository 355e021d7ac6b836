using System;
using Dorvorio.Pres.Content;

namespace Dorvorio.Pres.Layers
{
    /// <summary>
    /// The main layer holding the objects drawn with the map tools, such as rulers. It has no data
    /// sub-layers and is never overridden inactive.
    /// </summary>
    public class ToolsMainLayer : MainLayer
    {
        public override LayerType Type => LayerType.Tools;

        public ToolsMainLayer(Guid layerId, string name, EditableMainLayerSettings settings, IContent content)
            : base(layerId, name, settings, content)
        {
            RefreshIsOverrideInactive();
        }

        protected override bool GetIsOverrideInactive() => false;
    }
}
