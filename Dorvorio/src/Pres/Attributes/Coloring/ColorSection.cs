using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.Utils;

namespace Dorvorio.Pres.Attributes.Coloring
{
    /// <summary>
    /// The preset colours of one colour section (colours whose type is the section name, matched
    /// case-insensitively), read from the colour manager each time it is enumerated.
    /// </summary>
    public class ColorSection : IEnumerable<INamedColor>
    {
        private readonly string _name;

        public ColorSection(string name)
        {
            _name = name;
        }

        public IEnumerator<INamedColor> GetEnumerator() =>
            Singleton<ColorManager>.Instance.PresetRGBColor
                .Where(c => string.Equals(c.Type, _name, StringComparison.OrdinalIgnoreCase))
                .Select(c => (INamedColor) new NamedColor(c.Name, c.Color.ToUnityColor()))
                .GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
