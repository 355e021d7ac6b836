using System.Linq;
using Dorvorio.Shared.Models.Internal.InfoPanels;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Graphs
{
    /// <summary>
    /// A pie or doughnut chart: one named, coloured slice per item. It has data when any slice is
    /// larger than zero.
    /// </summary>
    public class PieGraphModel : IGraphModel
    {
        public struct PieItem
        {
            public string Name;
            public float Value;
            public Color Color;

            public PieItem(string name, float value, Color color)
            {
                Name = name;
                Value = value;
                Color = color;
            }
        }

        public GraphType GraphType => GraphType.Pie;
        public string Name { get; set; }
        public SerializablePieGraphModel.PieType PieType { get; }
        public PieItem[] Items { get; }
        public bool HideLabels { get; set; }
        public bool HasData => Items != null && Items.Any(i => i.Value > 0);

        public PieGraphModel(SerializablePieGraphModel.PieType pieType, PieItem[] items)
        {
            PieType = pieType;
            Items = items;
        }
    }
}
