using System.Collections.Generic;

namespace Dorvorio.Models.ApplicationSettings.Layout
{
    /// <summary>
    /// The state of every map widget, keyed by the widget's type name.
    /// </summary>
    public class WidgetLayout
    {
        public Dictionary<string, WidgetPrefs> Widgets { get; set; } = new Dictionary<string, WidgetPrefs>();

        public WidgetLayout()
        {
        }

        public WidgetLayout(Dictionary<string, WidgetPrefs> widgets)
        {
            Widgets = widgets;
        }
    }
}
