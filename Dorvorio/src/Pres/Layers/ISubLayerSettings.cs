/*
 * Mutable settings for one sublayer, keyed by content Guid and data type, covering order,
 * visibility, zoom range, labels, clustering, point, polygon and line styling, and coloring.
 */
using System;
using Dorvorio.Core.Util;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.UI.Components.Layers;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Pres.Layers
{
    public interface ISubLayerSettings
    {
        Guid ContentId { get; set; }
        DataType DataType { get; set; }

        string Name { get; set; }
        int OrderIndex { get; set; }
        bool IsEnabled { get; set; }
        FloatRange ZoomRange { get; set; }
        ILabelSettings LabelSettings { get; set; }
        bool UseClusters { get; set; }
        /// <summary>
        /// Point size is held both as a Size and as a float, and the interface does not tie the two
        /// together.
        /// </summary>
        Size PointSize { get; set; }
        float PointSizeFloat { get; set; }
        PolygonRenderType PolygonRenderType { get; set; }
        float LineThickness { get; set; }
        bool TintEnabled { get; set; }
        float Opacity { get; set; }
        float Saturation { get; set; }
        bool UseGradient { get; set; }
        ParamValue ActiveColorAttribute { get; set; }
    }
}
