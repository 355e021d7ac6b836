using UnityEngine;

namespace Dorvorio.Pres.Utils
{
    public struct NamedColor : INamedColor
    {
        public string Name { get; }
        public Color Color { get; }

        private Color[] _strippedColor;

        /// <summary>
        /// The colours of a striped swatch (e.g. a mixed hydrocarbon type); just Color unless set.
        /// </summary>
        public Color[] StrippedColor
        {
            get => _strippedColor ?? new[] { Color };
            set => _strippedColor = value;
        }

        public NamedColor(string name, Color color)
        {
            Name = name;
            Color = color;
            _strippedColor = null;
        }

        public override string ToString() => Name;
    }
}
