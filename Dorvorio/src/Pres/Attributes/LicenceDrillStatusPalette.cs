/*
 * Palette whose keys match the five drill statuses set up in LicenceAttributes, plus a
 * half-transparent grey "Missing"; theme colors are read from the application settings each time
 * an instance is built.
 */
using Dorvorio.Pres.Attributes.Coloring;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using UnityEngine;

namespace Dorvorio.Pres.Attributes {
    public class LicenceDrillStatusPalette : NamedColorPalette {
        public LicenceDrillStatusPalette() : base(
            new NamedColor("Dry well", ApplicationSettings.Theme.UiStyle.UiBlue),
            new NamedColor("Dry well with shows", ApplicationSettings.Theme.UiStyle.UiYellow),
            new NamedColor("To be drilled", ApplicationSettings.Theme.UiStyle.UiOrange),
            new NamedColor("Well with discovery", ApplicationSettings.Theme.UiStyle.UiRed),
            new NamedColor("To be relinquished", Color.black),
            new NamedColor("Missing", Color.grey.Alpha(0.5f))
        ) { }
    }
}
