/*
 * Builds default display settings for map sublayers and, from them, a main layer for a content
 * item. Each preset property calls one of three private builders, for general, point or polygon
 * layers. Because each preset is an expression body, every read returns a new SubLayerSettings.
 * GetSettings picks a preset by data type and falls back on the type's geometry.
 * GetDefaultMainLayerSettings fills one preset per sublayer of the content's data source with that
 * sublayer's identity and position.
 */
using Dorvorio.Core.Util;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Pres.Content;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.GeoJson;
using Dorvorio.Shared.Models.Internal.DataManagement;
using UnityEngine;

namespace Dorvorio.Startup
{
    public class DefaultMapLayerSettings
    {
        /// <summary>
        /// Licence layers draw at order 3 with three-quarter opacity; labels show over the 6–21
        /// range and the layer over 4–21. Both DataType.PublicLicense and DataType.Licence get this
        /// preset.
        /// </summary>
        public SubLayerSettings Licences =>
            GetMapLayerSettings(
                3,
                false,
                new LabelSettings(
                    Size.Medium,
                    new FloatRange(6, 21)),
                new FloatRange(4, 21),
                true,
                .75f);

        /// <summary>
        /// Outlined polygons at quarter opacity with line thickness 2. Unlike the other polygon
        /// presets, it builds its label settings with the five-argument constructor.
        /// </summary>
        public SubLayerSettings ApaArea => GetPolygonSettings(
            new LabelSettings(
                false,
                new FloatRange(6, 21),
                Size.Small,
                CornerAlignment.None,
                Vector2.zero),
            new FloatRange(0, 21),
            .25f,
            PolygonRenderType.Outline,
            2
        );

        public SubLayerSettings PaleoGeography =>
            GetMapLayerSettings(
                99,
                false,
                new LabelSettings(
                    Size.Medium,
                    new FloatRange(7, 21)),
                new FloatRange(5, 21));

        public SubLayerSettings FaultsAndBoundaries =>
            GetMapLayerSettings(
                99,
                false,
                new LabelSettings(
                    Size.Medium,
                    new FloatRange(7, 21)),
                new FloatRange(5, 21));

        public SubLayerSettings Fields =>
            GetPolygonSettings(
                new LabelSettings(
                    Size.Large,
                    new FloatRange(5, 21)),
                new FloatRange(4, 21),
                1f,
                PolygonRenderType.Outline,
                4);

        public SubLayerSettings Discoveries =>
            GetMapLayerSettings(
                2,
                false,
                new LabelSettings(
                    Size.Medium,
                    new FloatRange(8, 21)),
                new FloatRange(4, 21),
                true);

        /// <summary>
        /// Both of its ranges end at 8, where every other preset runs to 21.
        /// </summary>
        public SubLayerSettings Pipelines =>
            GetMapLayerSettings(
                1,
                false,
                new LabelSettings(
                    Size.Medium,
                    new FloatRange(6, 8)),
                new FloatRange(4, 8));

        /// <summary>
        /// The fallback for data types that have no preset and whose geometry is neither point nor
        /// polygon; label and layer both use the full 1–21 range.
        /// </summary>
        public SubLayerSettings General =>
            GetMapLayerSettings(
                99,
                false,
                new LabelSettings(Size.Medium, FullZoomRange),
                FullZoomRange);

        public SubLayerSettings Polygon => GetPolygonSettings(
            new LabelSettings(
                Size.Medium,
                new FloatRange(7, 21)),
            new FloatRange(5, 21),
            1f,
            PolygonRenderType.Fill,
            2
        );

        /// <summary>
        /// Points are clustered at order 0 with medium markers. Labels sit at the bottom corner,
        /// offset by Vector2.down * 20, which is (0, -20).
        /// </summary>
        public SubLayerSettings Point =>
            GetPointSettings(
                new LabelSettings(
                    true,
                    FullZoomRange,
                    Size.Small,
                    CornerAlignment.Bottom,
                    Vector2.down * 20
                ),
                new FloatRange(8, 21)
            );

        /// <summary>
        /// A property rather than a field, so each read gives a new FloatRange.
        /// </summary>
        public static FloatRange FullZoomRange => new FloatRange(1, 21);

        /// <summary>
        /// Sets no point size, polygon type or line thickness. Saturation is fixed at 0.9, and the
        /// name is left empty for the caller to fill.
        /// </summary>
        private static SubLayerSettings GetMapLayerSettings(
            int orderIndex,
            bool useClusters,
            ILabelSettings labelSettings,
            FloatRange layerZoomRange,
            bool allowTints = false,
            float opacity = 1)
        {
            var settings = new SubLayerSettings
            {
                Name = "",
                IsEnabled = true,
                OrderIndex = orderIndex,
                UseClusters = useClusters,
                LabelSettings = labelSettings,
                ZoomRange = layerZoomRange,
                Opacity = opacity,
                Saturation = .9f
            };
            return settings;
        }

        /// <summary>
        /// Leaves opacity and saturation at the type's defaults, unlike the other two builders.
        /// </summary>
        private static SubLayerSettings GetPointSettings(
            ILabelSettings labelSettings,
            FloatRange layerZoomRange)
        {
            var settings = new SubLayerSettings
            {
                Name = "",
                IsEnabled = true,
                OrderIndex = 0,
                UseClusters = true,
                PointSize = Size.Medium,
                LabelSettings = labelSettings,
                ZoomRange = layerZoomRange,
            };
            return settings;
        }

        /// <summary>
        /// Always uses order 99 and leaves clustering unset.
        /// </summary>
        private static SubLayerSettings GetPolygonSettings(ILabelSettings labelSettings, FloatRange layerZoomRange,
            float opacity, PolygonRenderType renderType, float lineThickness)
        {
            var settings = new SubLayerSettings
            {
                Name = "",
                IsEnabled = true,
                OrderIndex = 99,
                LabelSettings = labelSettings,
                ZoomRange = layerZoomRange,
                PolygonRenderType = renderType,
                LineThickness = lineThickness,
                Opacity = opacity,
                Saturation = .9f
            };
            return settings;
        }

        /// <summary>
        /// For a data source with three sublayers, the result holds three settings with OrderIndex
        /// 0, 1 and 2, in the order SubLayers yields them, so the presets' own order indexes are
        /// replaced here. With no data source, the array is empty and the ID and name come from the
        /// content itself.
        /// </summary>
        public IMainLayerSettings GetDefaultMainLayerSettings(AbstractContent content)
        {
            var dataSource = content.GetDataSource();

            var i = 0;

            // The array is sized from SubLayerCount, so that count must match the number of items
            // SubLayers yields, or the loop writes past the end.
            var subLayerSettings = new SubLayerSettings[dataSource?.SubLayerCount ?? 0];

            if (dataSource != null)
            {
                foreach (var subLayer in dataSource.SubLayers)
                {
                    // Each call returns a fresh object, which is why changing its fields below
                    // can't affect another sublayer's settings.
                    var subLayerSetting = GetSettings(subLayer.DataTypeInfo.Type);
                    subLayerSetting.ContentId = subLayer.ContentId;
                    subLayerSetting.DataType = subLayer.DataTypeInfo.Type;
                    subLayerSetting.Name = subLayer.Name;
                    subLayerSetting.OrderIndex = i;
                    subLayerSettings[i] = subLayerSetting;
                    i = i + 1;
                }
            }

            var contentId = dataSource?.ContentId ?? content.ContentId;
            var contentName = dataSource?.Name ?? content.ContentName;

            return new MainLayerSettings(contentId, contentName, 0,
                false, false, true, subLayerSettings);
        }

        /// <summary>
        /// Listed types map directly. For any other type, a GeoType of Point or Polygon gets that
        /// geometry's preset, and any other geometry gets General.
        /// </summary>
        public SubLayerSettings GetSettings(DataType dataType)
        {
            switch (dataType)
            {
                case DataType.PublicLicense:
                    return Licences;
                case DataType.Discoveries:
                    return Discoveries;
                case DataType.ProducingFields:
                    return Fields;
                case DataType.FaultsAndBoundaries:
                    return FaultsAndBoundaries;
                case DataType.PaleoGeology:
                    return PaleoGeography;
                case DataType.Pipeline:
                    return Pipelines;
                case DataType.Licence:
                    return Licences;
                case DataType.ApaArea:
                    return ApaArea;
                default:
                {
                    switch (dataType.GeoType())
                    {
                        default:
                            return General;
                        case GeoType.Point:
                            return Point;
                        case GeoType.Polygon:
                            return Polygon;
                    }
                }
            }
        }
    }
}
