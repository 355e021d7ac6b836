/*
 * Palette for licence task statuses, shared by the decision-to-drill and conceptual-studies
 * attributes; theme colors are read from the application settings when an instance is built, and
 * "Missing", the value those attributes return without a matching task, is half-transparent grey.
 */
using Dorvorio.Pres.Attributes.Coloring;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using UnityEngine;

namespace Dorvorio.Pres.Attributes {
    public class DecisionToDrillStatusPalette : NamedColorPalette {
        public DecisionToDrillStatusPalette() : base(
            new NamedColor("Approved", ApplicationSettings.Theme.UiStyle.UiGreen),
            new NamedColor("Dropped", Color.black),
            new NamedColor("In process", ApplicationSettings.Theme.UiStyle.UiOrange),
            new NamedColor("Not to be drilled", ApplicationSettings.Theme.UiStyle.UiRed),
            new NamedColor("Will be drilled", ApplicationSettings.Theme.UiStyle.UiBlue),
            new NamedColor("Missing", Color.grey.Alpha(0.5f))
        ) { }
    }
}
